/*
 * Lets a player pick replacement time slots for their game and send them as a change request.
 * Available slots fill the left list; tapping one moves it into the right list of chosen slots,
 * which is kept in ascending order, and tapping a chosen slot moves it back. Both lists are pools
 * of TimeSlotView items grown by cloning their first entry, so each serialized list needs at least
 * one. OnRequestTimeSelect sends the active right-hand values, and a countdown closes the popup
 * when the change window ends.
 */
using System;
using System.Collections.Generic;

using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using UnityEngine.EventSystems;

public class TimeslotChangeRequestPopup : BasePopup
{
	[SerializeField] Text currentTimeslot;
	[SerializeField] CountDownTimer changeWithin;
	[SerializeField] Text chooseTimeSlotText;
	[SerializeField] List<TimeSlotView> leftTimeSlot;
	[SerializeField] List<TimeSlotView> rightTimeSlot;

	AvailableTimeSlotResponse timeSlotResponse;
	TournamentItem tournamentItem;
	PairingItem myPairingItem;

	public void SetData(AvailableTimeSlotResponse timeSlotResponse, TournamentItem tournamentItem, PairingItem myPairingItem, List<PairingItem> categoryPairingList)
	{
		this.tournamentItem = tournamentItem;
		this.myPairingItem = myPairingItem;

		int categoriesCount = this.tournamentItem.categoryList.Count;
		for(int i = 0; i < categoriesCount; i++)
		{
			if(this.tournamentItem.categoryList[i].categoryID == this.myPairingItem.categoryID)
			{
				HeaderText = this.tournamentItem.categoryList[i].categoryName + " - Change Time";
				break;
			}
		}

		// setTimeSlotData reads tournamentItem and myPairingItem, so both are stored first.
		setTimeSlotData(timeSlotResponse, categoryPairingList);
		currentTimeslot.text = TournamentLobbyController.Instance.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mm tt");
		chooseTimeSlotText.text = "Choose " + this.tournamentItem.numOfSelTimeSlot + " feasible time slots";

		DateTime now = DateTime.Now;
		long currentTimeMs = (now.Ticks - TournamentLobbyController.Instance.PairingReceivedTime) / TimeSpan.TicksPerMillisecond;
		// Same cutoff as the display popup: milliseconds until the game starts, minus the time
		// elapsed since the pairings arrived, minus timeSlotChangeBefore minutes.
		long remainingTime = this.myPairingItem.gameStartsIn - currentTimeMs - this.tournamentItem.timeSlotChangeBefore * 60000L;

		changeWithin.CountdownTimeInMilli = remainingTime;
		changeWithin.SetCallback(() =>
		{
			hidePopup();
		});
		changeWithin.StartCountdown();
	}

	private void setTimeSlotData(AvailableTimeSlotResponse receivedTimeSlots, List<PairingItem> categoryPairingList)
	{
		// Hides both lists, so earlier choices on the right are dropped on each call.
		hideAll();

		timeSlotResponse = receivedTimeSlots;
		// Minimum spacing between games in minutes: twice the template duration, or four times
		// with an increment. For example, 600000 ms with an increment gives 10 * 4 = 40.
		int gameTimeThreshold = (int)(tournamentItem.template.duration / 60000) * (tournamentItem.template.incrementTime > 0 ? 4 : 2);
		DateTime StartTime = TournamentLobbyController.Instance.StartTime;
		DateTime EndTime = TournamentLobbyController.Instance.EndTime;
		// startTime is an HHMM integer, so 1430 gives 14:30 on the lobby start date.
		DateTime oStartTime = new DateTime(StartTime.Year, StartTime.Month, StartTime.Day, timeSlotResponse.startTime/100, timeSlotResponse.startTime % 100,0);
		// Counts slots from start to end inclusive; a 180 minute span with slotDifference 30 gives
		// 7.
		int maxSize = (int)((EndTime.Ticks - StartTime.Ticks) / TimeSpan.TicksPerMillisecond / (tournamentItem.slotDifference * 60000L)) + 1;

		int leftSlotSize = leftTimeSlot.Count;
		int listSize = maxSize < leftSlotSize ? maxSize : leftSlotSize;

		for(int i = 0; i < listSize; i++)
		{
			int slotMoveValue = i * tournamentItem.slotDifference;
			// Slots earlier than the response's start time, and the player's current slot, are
			// skipped and stay hidden.
			if(StartTime.AddMinutes(slotMoveValue) >= oStartTime && slotMoveValue != myPairingItem.selectedTimeSlot)
			{
				bool isValid = canChooseValue(slotMoveValue, categoryPairingList, gameTimeThreshold);

				leftTimeSlot[i].SetTimeSlot(slotMoveValue, isValid, false, onLeftTimeSlotSelect);
			}
		}

		// Views past the pool are cloned only for slots that pass the same filter.
		for(int i = leftSlotSize; i < maxSize; i++)
		{
			int slotMoveValue = i * tournamentItem.slotDifference;
			if(StartTime.AddMinutes(slotMoveValue) >= oStartTime && slotMoveValue != myPairingItem.selectedTimeSlot)
			{
				bool isValid = canChooseValue(slotMoveValue, categoryPairingList, gameTimeThreshold);

				TimeSlotView v = Instantiate(leftTimeSlot[0]);
				v.transform.SetParent(leftTimeSlot[0].transform.parent, false);
				v.SetTimeSlot(slotMoveValue, isValid, false, onLeftTimeSlotSelect);
				leftTimeSlot.Add(v);
			}
		}
	}

	/// <summary>
	/// A slot is unavailable if it falls strictly within gameTimeThreshold minutes of the selected
	/// or any requested slot of another pairing in the list whose gameStatus is 0. With a threshold
	/// of 40 and another game at 120, offsets 81 to 159 are blocked while 80 and 160 pass.
	/// </summary>
	private bool canChooseValue(int timeSlotAddMins, List<PairingItem> categoryPairingList, int gameTimeThreshold)
	{
		int pairAllCount = categoryPairingList.Count;
		for(int i = 0; i < pairAllCount; i++)
		{
			if(!categoryPairingList[i].Equals(myPairingItem) && categoryPairingList[i].gameStatus == 0)
			{
				if(timeSlotAddMins > categoryPairingList[i].selectedTimeSlot - gameTimeThreshold && timeSlotAddMins < categoryPairingList[i].selectedTimeSlot + gameTimeThreshold)
				{
					return false;
				}
				int slotsCount = categoryPairingList[i].requestedTimeSlotList.Count;
				for(int j = 0; j < slotsCount; j++)
				{
					if(timeSlotAddMins > categoryPairingList[i].requestedTimeSlotList[j] - gameTimeThreshold && timeSlotAddMins < categoryPairingList[i].requestedTimeSlotList[j] + gameTimeThreshold)
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Only choosable slots reach this, because TimeSlotView shows a toast for disabled ones. The
	/// number of active right-hand views is the current selection size, capped at numOfSelTimeSlot.
	/// </summary>
	private void onLeftTimeSlotSelect(object data)
	{
		TimeSlotView timeSlot = (TimeSlotView)data;
		int rightAllIds = rightTimeSlot.Count;
		int selectedSize = 0;
		for(int i = 0; i < rightAllIds; i++)
		{
			if(rightTimeSlot[i].gameObject.activeSelf)
			{
				selectedSize++;
			}
		}

		if(selectedSize >= tournamentItem.numOfSelTimeSlot)
		{
			InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage("Max Reached", "Maximum Time Slots reached.\nYou can select only " + tournamentItem.numOfSelTimeSlot + " Time Slots.", "Okay");
			popup.showPopup(0f);
			return;
		}

		// Reuses a hidden right-hand view before cloning a new one.
		TimeSlotView timeSlot2 = null;
		for(int i = 0; i < rightAllIds; i++)
		{
			if(!rightTimeSlot[i].gameObject.activeSelf)
			{
				timeSlot2 = rightTimeSlot[i];
				break;
			}
		}

		if(timeSlot2 == null)
		{
			timeSlot2 = Instantiate(rightTimeSlot[0]);
			timeSlot2.transform.SetParent(rightTimeSlot[0].transform.parent, false);
			rightTimeSlot.Add(timeSlot2);
		}

		timeSlot2.SetTimeSlot(timeSlot.TimeSlotValue, true, true, onRightTimeSlotSelect);
		// Sorting by value and resetting sibling indices makes the on-screen order match, so
		// chosen slots show in ascending time.
		rightTimeSlot.Sort(sortTimeSlot);

		rightAllIds = rightTimeSlot.Count;
		for(int i = 0; i < rightAllIds; i++)
		{
			rightTimeSlot[i].transform.SetSiblingIndex(i);
		}

		// The left view is hidden rather than destroyed, so it can be found again when the slot is
		// returned.
		timeSlot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns a chosen slot to the left list. It reshows the hidden left view with the same value,
	/// or else places the slot in a spare or cloned view in sorted order. The slot is always made
	/// choosable again, which holds because only choosable slots could be moved right.
	/// </summary>
	private void onRightTimeSlotSelect(object data)
	{
		TimeSlotView timeSlot = (TimeSlotView)data;

		int leftAllIds = leftTimeSlot.Count;
		TimeSlotView timeSlot2 = null;
		for(int i = 0; i < leftAllIds; i++)
		{
			if(leftTimeSlot[i].TimeSlotValue == timeSlot.TimeSlotValue)
			{
				timeSlot2 = leftTimeSlot[i];
				break;
			}
		}

		if(timeSlot2 == null)
		{
			for(int i = 0; i < leftAllIds; i++)
			{
				if(!leftTimeSlot[i].gameObject.activeSelf)
				{
					timeSlot2 = leftTimeSlot[i];
					break;
				}
			}

			if(timeSlot2 == null)
			{
				timeSlot2 = Instantiate(leftTimeSlot[0]);
				timeSlot2.transform.SetParent(leftTimeSlot[0].transform.parent, false);
				leftTimeSlot.Add(timeSlot2);
			}

			timeSlot2.SetTimeSlot(timeSlot.TimeSlotValue, true, false, onLeftTimeSlotSelect);
			leftTimeSlot.Sort(sortTimeSlot);

			leftAllIds = leftTimeSlot.Count;
			for(int i = 0; i < leftAllIds; i++)
			{
				leftTimeSlot[i].transform.SetSiblingIndex(i);
			}
		}

		// Reactivates the found view, since SetTimeSlot also turns it on.
		timeSlot2.SetTimeSlot(timeSlot.TimeSlotValue, true, false, onLeftTimeSlotSelect);
		timeSlot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Orders views by ascending minute offset.
	/// </summary>
	private int sortTimeSlot(TimeSlotView timeSlot1, TimeSlotView timeSlot2)
	{
		return timeSlot1.TimeSlotValue.CompareTo(timeSlot2.TimeSlotValue);
	}

	private void hideAll()
	{
		int leftAllIds = leftTimeSlot.Count;
		for(int i = 0; i < leftAllIds; i++)
		{
			leftTimeSlot[i].gameObject.SetActive(false);
		}

		int rightAllIds = rightTimeSlot.Count;
		for(int i = 0; i < rightAllIds; i++)
		{
			rightTimeSlot[i].gameObject.SetActive(false);
		}
	}

	public void OnRequestTimeSelect()
	{
		AudioObject.Instance.PlayButtonClick();
		// With nothing chosen, nothing is sent and a message asks for a selection.
		List<int> selectedSlots = SelectedTimeSlots;
		if(selectedSlots.Count > 0)
		{
			TimeSlotChangeRequest ts_change = new TimeSlotChangeRequest();
			ts_change.tID = tournamentItem.tID;
			ts_change.tableNumber = myPairingItem.tableNumber;
			ts_change.currentRound = tournamentItem.currentRound;
			ts_change.requestedSlotList = selectedSlots;
			ts_change.requestedPlayerID = PlayerInfo.Instance.playerId;
			ts_change.categoryID = myPairingItem.categoryID;
			MessageHandler.Instance.SendMessage(ts_change, true);

			InformationPopup popup1 = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup1.SetMessage("Request Success", "Please wait for your opponent to accept.", "Okay");
			popup1.showPopup(0f);
			// After sending, refreshes the pairings and closes the response and display popups if
			// they exist, then closes this popup.
			TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
			if(PrefabHandler.Instance.HasInstantiatedPrefab<TimeslotChangeResponsePopup>())
			{
				PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>().hidePopup();
			}
			if(PrefabHandler.Instance.HasInstantiatedPrefab<RequestedTimeSlotDisplayPopup>() && PrefabHandler.Instance.getSingleTonPrefabs<RequestedTimeSlotDisplayPopup>().IsOpen)
			{
				PrefabHandler.Instance.getSingleTonPrefabs<RequestedTimeSlotDisplayPopup>().hidePopup();
			}
			hidePopup();
		}
		else
		{
			InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage("No Time Slots", "Please select time slots to request.", "Okay");
			popup.showPopup(0f);
		}
	}

	/// <summary>
	/// Collects the active right-hand views in list order. The list is sorted on every addition, so
	/// the values come out ascending.
	/// </summary>
	private List<int> SelectedTimeSlots
	{
		get
		{
			int rightAllIds = rightTimeSlot.Count;
			List<int> selected = new List<int>();
			for(int i = 0; i < rightAllIds; i++)
			{
				if(rightTimeSlot[i].gameObject.activeSelf)
				{
					selected.Add(rightTimeSlot[i].TimeSlotValue);
				}
			}

			return selected;
		}
	}
}
