using UnityEngine;

/// <summary>
/// Settings icon: opens the settings.
/// </summary>
public class SettingsIcon : MonoBehaviour
{
    public void OnSettingsButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowSettingsPopUp();
    }
}
