/*
 * Shows a player's current time slot and the slots they have requested, and lets them change or
 * cancel the requests. Requested slots are drawn with a pool of display-only TimeSlotView items,
 * grown by cloning the first one. The popup height grows with the count. Changing and cancelling
 * hand off to TournamentLobbyController.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class RequestedTimeSlotDisplayPopup : BasePopup
{
	[SerializeField] Text currentTimeSlotText;
	[SerializeField] List<TimeSlotView> timeSlotList;
	[SerializeField] GameObject counterTimeButton;

	PairingItem myPairingItem;
	int selectedSlot;

	private const int BASE_HEIGHT = 570;
	private const int INCREMENT_HEIGHT = 100;

	public void SetData(TournamentItem tournamentItem, PairingItem myPairingItem)
	{
		this.myPairingItem = myPairingItem;

		int categoriesCount = tournamentItem.categoryList.Count;
		for(int i = 0; i < categoriesCount; i++)
		{
			if(tournamentItem.categoryList[i].categoryID == this.myPairingItem.categoryID)
			{
				// If no category matches, the header keeps its previous text.
				HeaderText = tournamentItem.categoryList[i].categoryName + " - Requested Time";
				break;
			}
		}

		currentTimeSlotText.text = TournamentLobbyController.Instance.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mm tt");
		hideAll();
		DateTime StartTime = TournamentLobbyController.Instance.StartTime;
		int rightAllIds = myPairingItem.requestedTimeSlotList.Count;
		int slotCount = timeSlotList.Count;
		int commonSize = rightAllIds < slotCount ? rightAllIds : slotCount;

		// Existing views are reused first, and hideAll leaves any surplus ones hidden. A null
		// callback makes each view ignore taps.
		for(int i = 0; i < commonSize; i++)
		{
			timeSlotList[i].SetTimeSlot(myPairingItem.requestedTimeSlotList[i], true, false, null);
		}
		// Extra views are clones of the first, so the serialized list must hold at least one.
		for(int i = slotCount; i < rightAllIds; i++)
		{
			TimeSlotView timeSlot = Instantiate(timeSlotList[0]);
			timeSlot.transform.SetParent(timeSlotList[0].transform.parent, false);
			timeSlot.SetTimeSlot(myPairingItem.requestedTimeSlotList[i], true, false, null);
			timeSlotList.Add(timeSlot);
		}

		// Two slots per row beyond the first. Five slots give (6 / 2) - 1 = 2 extra rows and a
		// height of 570 + 200 = 770, while one or two slots keep 570.
		int size = (rightAllIds + 1) / 2 - 1;
		int height = BASE_HEIGHT + (size * INCREMENT_HEIGHT);
		popupSize.y = height;
		updateView();

		DateTime now = DateTime.Now;
		// Milliseconds since the pairing list arrived, with PairingReceivedTime taken as DateTime
		// ticks. The change button shows only if more than 10 s remain before the change cutoff;
		// e.g. gameStartsIn 600000, 120000 elapsed and a 5 minute cutoff leave 180000.
		long currentTimeMs = (now.Ticks - TournamentLobbyController.Instance.PairingReceivedTime) / TimeSpan.TicksPerMillisecond;
		long remainingTime = this.myPairingItem.gameStartsIn - currentTimeMs - tournamentItem.timeSlotChangeBefore * 60000L;
		counterTimeButton.SetActive(remainingTime > 10000);
	}

	private void hideAll()
	{
		int rightAllIds = timeSlotList.Count;
		for(int i = 0; i < rightAllIds; i++)
		{
			timeSlotList[i].gameObject.SetActive(false);
		}
	}

	public void OnChangeTimeSlot()
	{
		AudioObject.Instance.PlayButtonClick();
		TournamentLobbyController.Instance.RequestAvailableSlotList();
	}

	public void OnCancelTimeSlot()
	{
		AudioObject.Instance.PlayButtonClick();

		ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
		popup.SetMessage("Are you sure?", "Do you want to cancel your Time Change Requests?");
		// On confirm, sends the cancel, closes both popups and asks for a fresh pairing list; on
		// decline only the confirmation closes.
		popup.SetCallback(() =>
		{
			TournamentLobbyController.Instance.SendCancelTimeSlotRequests();
			popup.hidePopup();
			hidePopup();
			TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
		},
			popup.hidePopup);
		popup.showPopup();
	}
}
