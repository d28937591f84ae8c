/*
 * Fills the lobby header with the academy logo and name once at Start, and opens the academy list
 * on a click.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logo and name of the current academy: opens the list of my academies.
/// </summary>
public class LogoAndName : MonoBehaviour
{
    [SerializeField]
    private Image academyLogo;
    [SerializeField]
    private Text academyName;

    private void Start()
    {
        // The logo stays hidden until CommonSprites reports it downloaded; SetNativeSize then
        // sizes the image to the sprite.
        academyLogo.gameObject.SetActive(CommonSprites.Instance.LogoDownloaded);
        if (CommonSprites.Instance.LogoDownloaded)
        {
            academyLogo.sprite = CommonSprites.Instance.AcademyLogo;
            academyLogo.SetNativeSize();
        }
        // With no current institution (an ID of 0 or less), the name text keeps its scene value.
        if (GlobalData.Instance.CurrentInstitutionID > 0)
        {
            academyName.text = GlobalData.Instance.CurrentInstitution.institutionName;
        }
    }

    public void OnLogoClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowMyAcademyListPopup();
    }
}
