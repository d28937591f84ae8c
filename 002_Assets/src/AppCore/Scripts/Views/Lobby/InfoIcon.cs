using UnityEngine;

/// <summary>
/// Info icon of the Tournament Lobby: opens the controller's info.
/// </summary>
public class InfoIcon : MonoBehaviour
{
    public void OnInfoButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowInfoPopup();
    }
}
