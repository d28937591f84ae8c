using UnityEngine;

/// <summary>
/// LosePopup.cs
/// This class is responsible for lose game end popup view.
/// 1. It is used when the board considers me as loser
/// </summary>
public class LosePopup : BaseGameEndPopup {}
