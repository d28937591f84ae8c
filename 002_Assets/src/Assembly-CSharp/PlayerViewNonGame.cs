/*
 * BasePlayerView subclass adding no members, inheriting all behaviour unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;
using TMPro;
public class PlayerViewNonGame : BasePlayerView {
}
