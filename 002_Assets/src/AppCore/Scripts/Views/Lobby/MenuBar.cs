using UnityEngine;

/// <summary>
/// Menu icon of the Lobby and Tournament Lobby: opens the menu.
/// </summary>
public class MenuBar : MonoBehaviour
{
    public void OnMenuButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowMenuPopUp();
    }
}
