/*
 * Header of the group list screen. Awake creates an AcademyGlobalSwitch under this header, starts
 * it with neither side selected and registers this object for its callbacks. It also shows the
 * menu button only when userType is above 1. The switch callbacks ask ChatController for the
 * academy main screen (true) or the global one (false).
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class ChatHeaderGroups : MonoBehaviour, AcademyGlobalSwitch.SwitchChanged
{
    [SerializeField]
    private Button menuButton = null;

    private AcademyGlobalSwitch academyGlobal;

    private void Awake()
    {
        academyGlobal = PrefabHandler.Instance.getNewPrefab<AcademyGlobalSwitch>(transform);
        academyGlobal.HideSelectionOfBoth();
        academyGlobal.SetCallback(this);

        // Places the created switch at x = 50 within the header.
        ViewUtils.SetXPos(academyGlobal.transform, 50);

        menuButton.gameObject.SetActive(PlayerInfo.Instance.userType > 1);
    }

    public void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        ChatController.Instance.OnBackButtonClicked();
        TrackingUtility.Instance.LogEvent("ClosedChatWindow", "ChatPopup");
    }

    public void OnMenuButtonClicked()
    {
        ChatMenuPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ChatMenuPopup>(PopupLayer.Instance.Layer1);
        // Opens the chat menu popup slid to position 0.
        popup.SlidePopup(0);
        popup.showPopup();
    }

    public void OnSearchButtonClicked()
    {

    }

    public void SelectAcademyIcon()
    {
        academyGlobal.AcademySelected();
    }

    public void SelectGlobalIcon()
    {
        academyGlobal.GlobalSelected();
    }

    #region ACADEMY GLOBAL INTERFACE DELEGATE METHODS

    public void AcademySelected()
    {
        ChatController.Instance.ChangeScreenToMainScreen(true);
    }

    public void BothSelected()
    {

    }

    public void GlobalSelected()
    {
        ChatController.Instance.ChangeScreenToMainScreen(false);
    }

    #endregion
}
