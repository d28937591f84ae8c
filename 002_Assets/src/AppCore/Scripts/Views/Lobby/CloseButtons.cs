using UnityEngine;

/// <summary>
/// Close button of the Lobby: asks to exit the game.
/// </summary>
public class CloseButtons : MonoBehaviour
{
    public void OnCloseButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnExitClick();
    }
}
