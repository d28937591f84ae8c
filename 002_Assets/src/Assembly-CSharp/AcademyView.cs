/*
 * Shows one institution's logo, name and joined date in a row, with a button for switching to it.
 * SetData must run before OnSwitchClick, because the click handler reads the stored institution.
 * Confirming the switch makes that institution current and restarts login.
 */
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class AcademyView : MonoBehaviour
{
    [SerializeField]
    private Image academyLogo;
    [SerializeField]
    private Text academyName;
    [SerializeField]
    private Text joinedDate;
    [SerializeField]
    private GameObject switchButton;

    private Institution institution;

    public void SetData(Institution institution)
    {
        this.institution = institution;

        // The logo stays hidden until the download callback delivers a sprite, so no stale image
        // shows meanwhile.
        academyLogo.gameObject.SetActive(false);

        ImageHandler.Instance.DownloadAcademyLogo(institution.institutionId, delegate (Sprite sprite) {
            academyLogo.gameObject.SetActive(true);
            academyLogo.sprite = sprite;
            academyLogo.SetNativeSize();
        }, true);

        // Keeps the part before the first space and splits it on dashes, giving year, month and
        // day parts. A month part of "03" selects MONTH_LIST[2] in the output.
        string[] joinedDateArr = institution.joinedDate.Split(' ')[0].Split('-');

        academyName.text = institution.institutionName;
        joinedDate.text = "Joined : " + joinedDateArr[2] + "-" 
            + ValueConstants.MONTH_LIST[int.Parse(joinedDateArr[1]) - 1] + "-" + joinedDateArr[0];
        // The switch button appears only for an institution other than the current one.
        switchButton.SetActive(institution.institutionId != GlobalData.Instance.CurrentInstitutionID);
    }

    public void OnSwitchClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("Switch Academy", "Do you want to switch to '" + institution.institutionName + "'?");

        // Yes sets the current institution and restarts login. No only hides the popup.
        confirmationPopup.SetCallback(delegate {
            GlobalData.Instance.CurrentInstitution = institution;
            LoginHandler.Instance.StartLogin(true);
            confirmationPopup.hidePopup();
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }
}
