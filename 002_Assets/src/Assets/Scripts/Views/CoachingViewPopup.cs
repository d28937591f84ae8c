/*
 * Shows a read-only view of one scheduled coaching session: topic, start time, duration, coaches,
 * invited players and any players who opted out. SetData fills the view from an
 * OnlineScheduleListItem, or clears it when given null. When opt-outs exist, the attendants area's
 * bottom offset rises to BOTTOM_WITH_OPTOUT to leave room beneath it for the opt-out list.
 * Otherwise the offset drops to BOTTOM_WITHOUT_OPTOUT and the opt-out view is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;
using TMPro;

/*****************
 * Coaching List Popup for Students
 ***************/
public class CoachingViewPopup : BasePopup
{
    [SerializeField]
    private TextMeshProUGUI titleText;   
    [SerializeField]
    private Text startsDateText;
    [SerializeField]
    private Text durationText;
    [SerializeField]
    private CoachingSelectedGroupView coachListView;
    [SerializeField]
    private CoachingSelectedGroupView optoutListView;
    [SerializeField]
    private CoachingSelectedGroupView attendantsListView;
    [SerializeField]
    private RectTransform attendantsTransform;
    [SerializeField]
    private Toggle Attending;

    private OnlineScheduleListItem savedData = null;
    /// <summary>
    /// Duration in milliseconds currently shown, one hour by default.
    /// </summary>
    private long durationValue = ValueConstants.ONE_HOUR_MILLI;

    private const int BOTTOM_WITH_OPTOUT = 300;
    private const int BOTTOM_WITHOUT_OPTOUT = 100;

    public void SetData(OnlineScheduleListItem listItem)
    {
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

        coachListView.SetUserData(savedData.coachList);
        attendantsListView.SetUserData(savedData.invitedPlayers);
        // Only a non-empty opt-out list raises the attendants area and fills the opt-out view.
        if (savedData.optOutPlayers.Count > 0)
        {
            attendantsTransform.offsetMin = new Vector2(attendantsTransform.offsetMin.x, BOTTOM_WITH_OPTOUT);
            optoutListView.SelectUsers(savedData.optOutPlayers);
        }
        else
        {
            clearOptoutList();
        }
    }

    void clearAll()
    {
        savedData = null;
        titleText.text = "";

        setCurrentStartDate("");
        setDuration(ValueConstants.ONE_HOUR_MILLI);

        clearOptoutList();
    }

    void clearOptoutList()
    {
        attendantsTransform.offsetMin = new Vector2(attendantsTransform.offsetMin.x, BOTTOM_WITHOUT_OPTOUT);
        optoutListView.gameObject.SetActive(false);
    }

    private void setCurrentStartDate(string startTime)
    {
        // A null or empty time means the session starts immediately. Otherwise the Java-style date
        // string is converted and shown as day, short month, year and 12-hour time.
        if (startTime == null || startTime.Length == 0)
        {
            startsDateText.text = "Start Now";
        }
        else
        {
            startsDateText.text = Utilities.ConvertJavaDateToDateTime(startTime).ToString("dd MMM, yyyy hh:mm tt");
        }
    }

    private void setDuration(long duration)
    {
        durationValue = duration;
        // Converts the millisecond duration to display text through Utilities.GetTimeDisplay.
        durationText.text = Utilities.GetTimeDisplay(durationValue, false, false, true);
    }

    public void IsAttending(bool isAttending)
    {
        AudioObject.Instance.PlayButtonClick();
    }
}
