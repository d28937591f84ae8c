/*
 * Shows one online coaching session row and sends clicks on it to a popup. SetData stores the item
 * and picks one of two looks: a completed look showing the time taken, or an upcoming look that
 * starts a countdown and shows the planned duration. ClearData drops the item and hides the row so
 * it can be reused. OnClick reads the stored item, so SetData must have run first.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class CoachingItem : MonoBehaviour{

	[SerializeField] private GameObject completedBG, startsInButton;
	[SerializeField] private Text title, startsOnHeader, startDate, durationHeader, duration, startsInHeader;
	[SerializeField] private CountDownTimer timeLeftToStart;

	public OnlineScheduleListItem CoachingData { get; private set;}

	public void SetData(OnlineScheduleListItem listItem)
	{
		gameObject.SetActive(true);
		CoachingData = listItem;
		title.text = CoachingData.topic;
		startsOnHeader.text = "Scheduled On";
        startDate.text = Utilities.ConvertJavaDateToDateTime(CoachingData.scheduledTime).ToString("dd MMM, yyyy\nhh:mm tt");
		durationHeader.text = "Duration";
		// The status is an int cast to the enum, and any status other than Completed takes the
		// upcoming branch.
		if((MessageDataConstants.CoachingSession)CoachingData.status == MessageDataConstants.CoachingSession.Completed)
		{
			completedBG.SetActive(true);
			startsInButton.SetActive(false);
			duration.text = Utilities.GetTimeDisplayInHoursAndMins(CoachingData.timeTaken);
		}
		else
		{
			completedBG.SetActive(false);
			startsInButton.SetActive(true);
			startsInHeader.text = "Starts In";
			timeLeftToStart.CountdownTimeInMilli = CoachingData.timeInMilli;
			timeLeftToStart.StartCountdown();
			duration.text = Utilities.GetTimeDisplayInHoursAndMins(CoachingData.timeDuration);
		}
	}

	public void ClearData()
	{
		CoachingData = null;
		gameObject.SetActive(false);
	}

	public void OnClick()
	{
		AudioObject.Instance.PlayButtonClick();
		// Only Scheduled sessions open a popup. Players in the session's coachList get the
		// create-session popup with this item, and everyone else gets the details popup.
		if((MessageDataConstants.CoachingSession)CoachingData.status == MessageDataConstants.CoachingSession.Scheduled)
		{
			if(CoachingData.coachList.Contains(PlayerInfo.Instance.playerId))
			{
				BaseController.Instance.OpenCreateCoachingSessionPopup(CoachingData);
			}
			else
			{
				BaseController.Instance.OpenViewCoachingSessionDetailsPopup(CoachingData);
			}
		}
	}
}
