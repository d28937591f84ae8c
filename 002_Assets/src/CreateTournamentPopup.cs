/*
 * Sets up a new tournament in a popup. It toggles between the private and global academy
 * checkmarks, and opens a date-time picker on Layer2 to choose the start time. It also opens the
 * category and tournament-type popups. The chosen start time is kept as a string in
 * selectedTimeValue and shown in startsDateText. The same string is passed back to the picker, so
 * reopening it preselects the last choice.
 */
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
public class CreateTournamentPopup : BasePopup
{
    [SerializeField]
    private GameObject privateRightMark;

    [SerializeField]
    private GameObject globalRightMark;

    [SerializeField]
    private TextMeshProUGUI startsDateText;

    /// <summary>
    /// Empty means no start time has been chosen yet; setCurrentStartDate turns null into "" so the
    /// Length check in OnClickedOk never runs on null.
    /// </summary>
    private string selectedTimeValue = "";

    /// <summary>
    /// Private academy is the default selection each time the popup starts.
    /// </summary>
    public void Start() {
        privateRightMark.SetActive(true);
        globalRightMark.SetActive(false);
    }

    public void onClickPrivateAcademy()
    {
        globalRightMark.SetActive(false);
        privateRightMark.SetActive(true);
    }
    public void onClickGlobalAcademy()
    {
        privateRightMark.SetActive(false);
        globalRightMark.SetActive(true);
    }

    public void onClickedStartDate() {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2);
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
        dateSelection.SetYearRange(System.DateTime.Now.Year, System.DateTime.Now.Year + 5);
        dateSelection.SetMiscellaneousData("Select Tournament Start Time", "Select", () => {
            // A past time keeps the picker open and shows an error on top of it; only a time that
            // is not in the past is stored and closes the picker.
            if (dateSelection.GetSelectedInDateTime < System.DateTime.Now) {
                InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                infoPopup.SetMessage("Error", "You cannot select old Date/Time.", "Okay");
                infoPopup.showPopup();
            }
            else {
                setCurrentStartDate(dateSelection.GetSelectedInString);
                dateSelection.hidePopup();
            }
        });
        // Preselects the previously stored value, which is empty the first time the picker opens.
        dateSelection.SelectDateTime(selectedTimeValue);
        dateSelection.showPopup();
    }

    void setCurrentStartDate(string startTime) {
        selectedTimeValue = startTime;
        if (startTime == null || startTime.Length == 0) {
            startsDateText.text = "Start Date";
            selectedTimeValue = "";
        }
        else {
            // Parses the stored string back to a DateTime and shows it as day, short month name,
            // year and 12-hour time with AM/PM.
            startsDateText.text = Utilities.ConvertJavaDateToDateTime(startTime).ToString("dd MMM, yyyy hh:mm tt");
        }
    }

    
    public void OnClickedOk() {

        // Checks again because a time that was in the future when picked can be in the past by the
        // time Ok is pressed.
        if (selectedTimeValue.Length > 0 && Utilities.ConvertJavaDateToDateTime(selectedTimeValue) < System.DateTime.Now) {
            Debug.Log("You cannot select old Date/Time.");
        }
    }



    public void onClickCatergories() {
        CategoriesPopup cat = PrefabHandler.Instance.getSingleTonPrefabs<CategoriesPopup>(PopupLayer.Instance.Layer2);
        cat.showPopup();
    }

    public void onClickTournamentType() {
        SwissKnockoutRoundRobinPrefab srk = PrefabHandler.Instance.getSingleTonPrefabs<SwissKnockoutRoundRobinPrefab>(PopupLayer.Instance.Layer2);
        srk.showPopup();
    }


}
