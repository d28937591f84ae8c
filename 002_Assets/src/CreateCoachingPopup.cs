/*
 * Drives an admin popup that creates a coaching session or edits and cancels an existing one. On
 * wake it builds one selectable group view per student group read from the local database, or
 * requests the default chat group and stops if that group is not yet stored locally. SetData
 * switches between create mode (null) and edit mode, filling the title, start time, duration,
 * coaches, invitees and opt-outs. Start and duration pickers write into selectedTimeValue and
 * durationValue, which the save handler validates and sends as a create or update message before
 * closing the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;

/*****************
 * Coaching List Popup for Admin
 ***************/
public class CreateCoachingPopup : BasePopup
{
    [SerializeField]
    private InputField titleText;
    [SerializeField]
    private Text startsDateText;
    [SerializeField]
    private Text durationText;
    [SerializeField]
    private CoachingSelectedGroupView coachListView;
    [SerializeField]
    private CoachingSelectedGroupView optoutListView;
    [SerializeField]
    private List<CoachingSelectedGroupView> attendantsListView;
    [SerializeField]
    private RectTransform attendantsTransform;
    [SerializeField]
    private Text saveButtonText;
    [SerializeField]
    private GameObject cancelButton;
    
    /// <summary>
    /// Bottom offsets for the attendants rect: it sits higher when the opt-out list is shown below
    /// it.
    /// </summary>
    private const int BOTTOM_WITH_OPTOUT = 300;
    private const int BOTTOM_WITHOUT_OPTOUT = 100;

    private OnlineScheduleListItem savedData = null;
    /// <summary>
    /// Session length in milliseconds; defaults to one hour and is reset to it by clearAll.
    /// </summary>
    private long durationValue = ValueConstants.ONE_HOUR_MILLI;
    /// <summary>
    /// An empty string means "Start Now"; otherwise it holds a date string as returned by the
    /// picker and read by ConvertJavaDateToDateTime.
    /// </summary>
    private string selectedTimeValue = "";

    protected override void Awake()
    {
        base.Awake();
        CreateBatchList();
    }

    public void CreateBatchList()
    {
        clearAll();
        clearAttendantsList();

        // Without the default chat group stored locally, the group list is not built and every
        // attendant view stays hidden until this method runs again.
        if(SQLConnection.Instance.GetChatGroup(GlobalData.Instance.DefaultChatGroupID) == null)
        {
            BaseController.Instance.SendChatGroupRequest(GlobalData.Instance.DefaultChatGroupID);
            return;
        }
        coachListView.SetCoachList();
        List<ChatGroup> studentSinglePlayerGroups = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, 1, false);
        int totalSingleUserGroup = studentSinglePlayerGroups.Count;
        int totalTemplateViews = attendantsListView.Count;

        // Fill count is the smaller of groups and template views; e.g. 5 groups and 3 templates
        // fill 3, then two clones are added; 3 groups and 5 templates fill 3 and hide 2.
        int pagination = totalSingleUserGroup < totalTemplateViews ? totalSingleUserGroup : totalTemplateViews;
        foreach (CoachingSelectedGroupView item in attendantsListView)
        {
            ViewUtils.SetWidth(item.transform, GameConstants.TOTAL_SCREEN_WIDTH - 105);
        }
        for (int i = 0; i < pagination; i++)
        {
            attendantsListView[i].SetGroupData(studentSinglePlayerGroups[i], new CoachingSelectingUserView.UserSelectCallback(onPlayerSelectionChange));
        }
        
        // The bounds use counts taken before cloning, so adding to attendantsListView inside the
        // loop does not extend it.
        for (int i = totalTemplateViews; i < totalSingleUserGroup; i++)
        {
            //Need to clone
            CoachingSelectedGroupView createdView = Instantiate(attendantsListView[0]) as CoachingSelectedGroupView;
            // Passing false keeps the clone's local layout instead of keeping its world position
            // under the new parent.
            createdView.transform.SetParent(attendantsListView[0].transform.parent, false);
            createdView.SetGroupData(studentSinglePlayerGroups[i], new CoachingSelectingUserView.UserSelectCallback(onPlayerSelectionChange));
            attendantsListView.Add(createdView);
        }
        for (int i = totalSingleUserGroup; i < totalTemplateViews; i++)
        {
            attendantsListView[i].gameObject.SetActive(false);
        }
    }

    void onPlayerSelectionChange(bool isSelect, params long[] playersList)
    {
        int playersListLength = playersList.Length;

        // The change is applied to every group view, not only the one that raised it, so a player
        // listed in several groups shows the same state everywhere.
        foreach (CoachingSelectedGroupView item in attendantsListView)
        {
            for( int i =0; i < playersListLength; i++)
                item.OnPlayerSelectionChange(playersList[i], isSelect);

            item.HandleCheckbox();
        }
    }

    public void SetData(OnlineScheduleListItem listItem)
    {
        // The item is kept by reference, so sendUpdateSessionRequest later edits the caller's
        // object directly.
        savedData = listItem;
        if (savedData != null)
            fillData();
        else
            clearAll();
    }

    void fillData()
    {
        titleText.text = savedData.topic;
               
        setCurrentStartDate(savedData.scheduledTime);
        setDuration(savedData.timeDuration);

        coachListView.SelectUsers(savedData.coachList);
        foreach (CoachingSelectedGroupView item in attendantsListView)
        {
            item.SelectUsers(savedData.invitedPlayers);
        }
        // The opt-out list is given room only when the session has opt-outs; otherwise the
        // attendants rect drops back and the list is hidden.
        if (savedData.optOutPlayers.Count > 0)
        {
            attendantsTransform.offsetMin = new Vector2(attendantsTransform.offsetMin.x, BOTTOM_WITH_OPTOUT);
            optoutListView.SelectUsers(savedData.optOutPlayers);
        }
        else
        {
            clearOptoutList();
        }
        cancelButton.SetActive(true);
        saveButtonText.text = "Save Session";
    }

    void clearAll()
    {
        savedData = null;
        // Resets to create mode: default title, start now, one hour, no selections and no cancel
        // button.
        titleText.text = "Coaching Session";
        
        setCurrentStartDate("");
        setDuration(ValueConstants.ONE_HOUR_MILLI);

        coachListView.SelectUsers(new List<long>());
        foreach (CoachingSelectedGroupView item in attendantsListView)
        {
            item.SelectUsers(new List<long>());
        }
        clearOptoutList();
        cancelButton.SetActive(false);
        saveButtonText.text = "Create Session";
    }

    void clearAttendantsList()
    {
        foreach (CoachingSelectedGroupView item in attendantsListView)
        {
            item.gameObject.SetActive(false);
        }
    }


    void clearOptoutList()
    {
        attendantsTransform.offsetMin = new Vector2(attendantsTransform.offsetMin.x, BOTTOM_WITHOUT_OPTOUT);
        optoutListView.gameObject.SetActive(false);
    }

    private void setCurrentStartDate(string startTime)
    {
        selectedTimeValue = startTime;
        // Null is stored as "" so the Length checks in OnSaveSessionClicked never see a null.
        if (startTime == null || startTime.Length == 0)
        {
            startsDateText.text = "Start Now";
            selectedTimeValue = "";
        }
        else
        {
            startsDateText.text = Utilities.ConvertJavaDateToDateTime(startTime).ToString("dd MMM, yyyy hh:mm tt");
        }
    }

    private void setDuration(long duration)
    {
        durationValue = duration;
        durationText.text = Utilities.GetTimeDisplay(durationValue, false, false, true);
    }

    public void OnStartsDateClick()
    {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel dateSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2) as DateSelectionPanel;
        dateSelection.SetSelectionType(DateSelectionPanel.SelectionType.DateAndTime);
        // Years offered run from the current year to five years ahead.
        dateSelection.SetYearRange(System.DateTime.Now.Year, System.DateTime.Now.Year+5);
        dateSelection.SetMiscellaneousData("Select Session Start Time", "Select", () =>
        {
            // A past time shows an error and leaves the picker open, so the user can choose again.
            if (dateSelection.GetSelectedInDateTime < System.DateTime.Now)
            {
                InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2) as InformationPopup;
                information.SetMessage("Error", "You cannot select old Date/Time.", "Okay");
                information.showPopup();
                return;
            }
            setCurrentStartDate(dateSelection.GetSelectedInString);
            dateSelection.hidePopup();
        }, "Start Now", () =>
        {
            setCurrentStartDate("");
            dateSelection.hidePopup();
        });
        // Opens the picker on the currently chosen value, or on whatever the panel does with ""
        // when starting now.
        dateSelection.SelectDateTime(selectedTimeValue);
        dateSelection.showPopup();
    }

    public void OnDurationClick()
    {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel durationSelection = PrefabHandler.Instance.getSingleTonPrefabs<DateSelectionPanel>(PopupLayer.Instance.Layer2) as DateSelectionPanel;
        durationSelection.SetSelectionType(DateSelectionPanel.SelectionType.OnlyTime);
        durationSelection.Set24HourFormat();
        durationSelection.SetMiscellaneousData("Select Session Duration", "Select", () =>
        {
            // Ticks counted from DateTime's zero date turn the picked time of day into a length,
            // as long as the date part stays at that zero date; e.g. 01:30 gives 54,000,000,000
            // ticks / 10,000 = 5,400,000 ms.
            setDuration(durationSelection.GetSelectedInDateTime.Ticks / TimeSpan.TicksPerMillisecond);
            durationSelection.hidePopup();
        });
        // Encodes the current length as a time of day on DateTime's zero date, the inverse of the
        // conversion above; one hour shows as 01:00.
        durationSelection.SelectDateTime(new DateTime().AddMilliseconds(durationValue));
        durationSelection.showPopup();
    }

    public void OnCancelSessionClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        // The cancel button is made visible only in fillData, after savedData has been set, so the
        // callback below reads that session's ID.
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2) as ConfirmationPopup;
        confirmation.SetMessage("Cancel Session?", "Are you sure you want to Cancel the Session of " + titleText.text + "?");

        confirmation.SetCallback(() => {
            DeleteCoachingRequest request = new DeleteCoachingRequest();
            request.coachingID = savedData.coachingID;
            MessageHandler.Instance.SendMessage(request);
            confirmation.hidePopup();
            // Both popups close only on confirmation; declining closes just the confirmation.
            hidePopup();
        }, confirmation.hidePopup);
        
        confirmation.showPopup();
    }

    public void OnSaveSessionClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        string errorMessage = "";

        // Checks run in order and only the first failure is reported; the popup stays open
        // whenever any check fails.
        if (titleText.text.Length == 0)
        {
            errorMessage = "Please enter the title of the Session.";
        }
        else if (selectedTimeValue.Length > 0 && Utilities.ConvertJavaDateToDateTime(selectedTimeValue) < DateTime.Now)
        {
            errorMessage = "You cannot select old Date/Time.";
        }
        else
        {
            List<long> selectedCoachList = coachListView.GetSelectedIDs(new List<long>());
            if (selectedCoachList.Count <= 0)
            {
                errorMessage = "Please select at least one Coach for the Session.";
            }
            else
            {
               
                //Get Attendance List
                List<long> selectedPlayersList = new List<long>();
                foreach (CoachingSelectedGroupView item in attendantsListView)
                {
                    // Each view appends its selected IDs into the shared list, so the result
                    // gathers selections from every group view.
                    item.GetSelectedIDs(selectedPlayersList);
                }
                if (selectedPlayersList.Count == 0)
                {
                    errorMessage = "Please select at least one student for the Session.";
                }
                else
                {

                    //Now Send Creation Request
                    if (savedData == null)
                        sendCreateSessionRequest(selectedCoachList, selectedPlayersList);
                    else
                        sendUpdateSessionRequest(selectedCoachList, selectedPlayersList);
                    
                    // Closing happens right after the message is sent, without waiting for any
                    // reply.
                    hidePopup();
                }
            }
        }

        if (errorMessage.Length > 0)
        {
            //Show Error
            InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2) as InformationPopup;
            information.SetMessage("Error", errorMessage, "Okay");
            information.showPopup();
        }
    }
    
    void sendCreateSessionRequest(List<long> selectedCoachList, List<long> selectedPlayersList)
    {
        CreateCoachingSessionRequest request = new CreateCoachingSessionRequest();

        request.topic = titleText.text;
        // An empty scheduledTime is sent when "Start Now" is chosen.
        request.scheduledTime = selectedTimeValue;
        request.timeDuration = durationValue;
        request.invitedPlayers = selectedPlayersList;
        request.coachList = selectedCoachList;
        MessageHandler.Instance.SendMessage(request);
    }

    void sendUpdateSessionRequest(List<long> selectedCoachList, List<long> selectedPlayersList)
    {
        // The stored list item is overwritten in place before sending, so the object passed to
        // SetData carries the edits even if the update is not applied elsewhere.
        savedData.topic = titleText.text;
        savedData.scheduledTime = selectedTimeValue;
        savedData.timeDuration = durationValue;
        savedData.invitedPlayers = selectedPlayersList;
        savedData.coachList = selectedCoachList;
        UpdateCoachingRequest request = new UpdateCoachingRequest();
        request.coachingItem = savedData;
        MessageHandler.Instance.SendMessage(request);
    }
}
