/*
 * One selectable time-slot button whose value is a minute offset from the lobby start time, shown
 * as hh:mm tt. The owner supplies the choosable and selected state and a callback that receives
 * this view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using CommonLib;

public class TimeSlotView : MonoBehaviour
{
	[SerializeField] Text timeSlotText;
	[SerializeField] GameObject selected;
	[SerializeField] GameObject disabled;

    CommonUtils.GenericCallbackWithData selectCallback;

	int timeSlotValue;

	public void SetTimeSlot(int timeSlotValue, bool canChoose, bool select, CommonUtils.GenericCallbackWithData selectCallback)
	{
		gameObject.SetActive(true);
		this.timeSlotValue = timeSlotValue;
		timeSlotText.text = TournamentLobbyController.Instance.StartTime.AddMinutes(this.timeSlotValue).ToString("hh:mm tt");
		this.selectCallback = selectCallback;

		selected.SetActive(select);
		disabled.SetActive(!canChoose);
	}

	/// <summary>
	/// Does nothing without a callback, and a disabled slot shows a toast instead of calling it.
	/// </summary>
	public void OnTimeSlotSelect()
	{
		if(selectCallback != null)
		{
			if(!disabled.activeSelf)
			{
                AudioObject.Instance.PlayButtonClick();
                selectCallback(this);
            }
			else
			{
				Toast.Instance.ShowToast(timeSlotText.text + " overlaps with your other category game.", 4, Toast.DisplayPosition.Middle);
			}
		}
	}

	/// <summary>
	/// Disabled slots keep their highlight state unchanged.
	/// </summary>
	public void Select()
	{
		if(!disabled.activeSelf)
		{
			selected.SetActive(true);
		}
	}

	public void Deselect()
	{
		if(!disabled.activeSelf)
		{
			selected.SetActive(false);
		}
	}

	public int TimeSlotValue
	{
		get { return timeSlotValue; }
	}

    public string TimeSlotText
    {
        get { return timeSlotText.text; }
    }
}
