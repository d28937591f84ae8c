/*
 * Shows a request to move one scheduled game to one of several proposed times and sends the
 * player's accept or reject answer. SetData must run first: it stores the request, finds the
 * player's pairing for the request's category, fills one slot view per proposed time and marks
 * which times clash with the player's other pending games. It preselects the first time that
 * doesn't clash, or sends a rejection at once if every time clashes. Each later selection updates
 * selectedSlot, which sendSlotChangeResponse copies into the outgoing response.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class TimeslotChangeResponsePopup : BasePopup
{
    [SerializeField]
    private Text currentTimeSlotText, acceptNewTimeSlotText, keepCurrentTimeSlotText;

    [SerializeField]
    private List<TimeSlotView> timeSlotList;

    [SerializeField]
    private GameObject counterTimeButton;

    /// <summary>
    /// Invoked at the start of every response, before the message is sent.
    /// </summary>
    GenericCallback onSelectCallback;

    TimeSlotChangeRequest slotChangeRequest;
    PairingItem myPairingItem;
    /// <summary>
    /// Minutes offset of the currently selected slot; only onTimeSlotSelect sets it, so it keeps
    /// its previous value until a slot is picked.
    /// </summary>
    int selectedSlot;

    /// <summary>
    /// Popup height for one row of slots; each extra row adds INCREMENT_HEIGHT.
    /// </summary>
    const int BASE_HEIGHT = 775;
    const int INCREMENT_HEIGHT = 100;

    /// <summary>
    /// Returns true when at least one proposed time is selectable; false means a rejection has
    /// already been sent.
    /// </summary>
    public bool SetData(TimeSlotChangeRequest slotChangeRequest, TournamentItem tournamentItem, List<PairingItem> myAllPairings, GenericCallback callback)
    {
        this.slotChangeRequest = slotChangeRequest;
        onSelectCallback = callback;

        int totalPairing = myAllPairings.Count;
        // The first pairing whose category matches the request wins; later matches are ignored.
        for (int i = 0; i < totalPairing; i++)
        {
            if (slotChangeRequest.categoryID == myAllPairings[i].categoryID)
            {
                myPairingItem = myAllPairings[i];
                break;
            }
        }

        int totalCategory = tournamentItem.categoryList.Count;
        for (int j = 0; j < totalCategory; j++)
        {
            if (tournamentItem.categoryList[j].categoryID == myPairingItem.categoryID)
            {
                HeaderText = tournamentItem.categoryList[j].categoryName + " - Time Change Request";
                break;
            }
        }
        // Slot values are minute offsets from the lobby start time, so a slot of 90 on a 10:00 AM
        // start shows as 11:30 AM.
        currentTimeSlotText.text = keepCurrentTimeSlotText.text = TournamentLobbyController.Instance.StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mm tt");

        // Hides every view, so views past this request's count stay hidden.
        hideAll();

        // Converts the game duration from milliseconds to whole minutes, then doubles it, or
        // quadruples it when there is an increment. For example, 300000 ms with an increment gives
        // 5 * 4 = 20 minutes of spacing.
        long gameTime = tournamentItem.template.duration / (1000L * 60) * (tournamentItem.template.incrementTime > 0L ? 4 : 2);

        int requestedSlotListCount = slotChangeRequest.requestedSlotList.Count;
        int timeSlotListCount = timeSlotList.Count;
        int minValue = requestedSlotListCount < timeSlotListCount ? requestedSlotListCount : timeSlotListCount;
        TimeSlotView firstSelectableSlot = null;
        for (int i = 0; i < minValue; i++)
        {
            bool valueCanSelected = canChooseValue(slotChangeRequest.requestedSlotList[i], myAllPairings, (int)gameTime);
            timeSlotList[i].SetTimeSlot(slotChangeRequest.requestedSlotList[i], valueCanSelected, false, onTimeSlotSelect);
            if (firstSelectableSlot == null && valueCanSelected)
            {
                firstSelectableSlot = timeSlotList[i];
            }
        }
        // Only runs when there are more proposed times than views; clones of the first view are
        // added to the list, so later calls reuse them.
        for (int i = timeSlotListCount; i < requestedSlotListCount; i++)
        {
            bool valueCanSelected = canChooseValue(slotChangeRequest.requestedSlotList[i], myAllPairings, (int)gameTime);
            TimeSlotView timeSlot = Instantiate(timeSlotList[0]); //Instantiate a new TimeSlot object
            timeSlot.transform.SetParent(timeSlotList[0].transform.parent, false); //Set Transform to match the other timeSlots

            timeSlot.SetTimeSlot(slotChangeRequest.requestedSlotList[i], valueCanSelected, false, onTimeSlotSelect);
            timeSlotList.Add(timeSlot);

            if (firstSelectableSlot == null && valueCanSelected)
            {
                firstSelectableSlot = timeSlot;
            }
        }
        // Two slots fit per row. With 5 slots, i2 = 3 and the height is 775 + 2 * 100 = 975; with
        // 0 slots it drops to 675.
        int i2 = (requestedSlotListCount + 1) / 2; //Adding 1 is to get the ceiling dividend; 1,2 => 1; 3,4 => 2; ...etc
        int belowHeight = BASE_HEIGHT + ((i2 - 1) * INCREMENT_HEIGHT);
        popupSize.y = belowHeight;
        updateView();

        if (firstSelectableSlot != null)
        {
            onTimeSlotSelect(firstSelectableSlot);
        }
        else
        {
            sendSlotChangeResponse(false);
        }

        var tCenter = System.DateTime.Now;
        // Treats PairingReceivedTime as a tick count and turns the elapsed time into milliseconds.
        long timeZonePassedTime = (tCenter.Ticks - TournamentLobbyController.Instance.PairingReceivedTime) / TimeSpan.TicksPerMillisecond;
        long timeSlotChangeBefore = tournamentItem.timeSlotChangeBefore * 60L * 1000;
        long currentGameStartTime = myPairingItem.gameStartsIn - timeZonePassedTime; //Remaining Game Start Time
        // Time left to reply: the remaining time before the game starts, minus the cutoff of
        // timeSlotChangeBefore minutes.
        long replyTimeWindowTime = currentGameStartTime - timeSlotChangeBefore;
        // The counter button is shown only when more than 10 seconds of that window are left.
        counterTimeButton.SetActive(replyTimeWindowTime > 10 * 1000);

        return firstSelectableSlot != null;
    }

    /// <summary>
    /// Returns false when the slot falls strictly within gameTimeThreshold minutes of the selected
    /// or requested slot of another game that has gameStatus 0. With slot 60, another game at 45
    /// and a threshold of 20, the window is 25 to 65, so 60 is refused. A slot of exactly 65 is
    /// allowed.
    /// </summary>
    private bool canChooseValue(int timeSlotAddMins, List<PairingItem> categoryPairingList, int gameTimeThreshold)
    {
        int totalPairing = categoryPairingList.Count;
        int requestedSlotCount;
        for (int i = 0; i < totalPairing; i++)
        {
            if (!categoryPairingList[i].Equals(myPairingItem) &&
                categoryPairingList[i].gameStatus == 0)
            {
                if (timeSlotAddMins > (categoryPairingList[i].selectedTimeSlot - gameTimeThreshold) &&
                    timeSlotAddMins < (categoryPairingList[i].selectedTimeSlot + gameTimeThreshold))
                    return false;

                requestedSlotCount = categoryPairingList[i].requestedTimeSlotList.Count;
                for (int j = 0; j < requestedSlotCount; j++)
                {
                    if (timeSlotAddMins > (categoryPairingList[i].requestedTimeSlotList[j] - gameTimeThreshold) &&
                        timeSlotAddMins < (categoryPairingList[i].requestedTimeSlotList[j] + gameTimeThreshold))
                        return false;
                }
            }
        }
        return true;
    }

    private void hideAll()
    {
        int totalTimeSlot = timeSlotList.Count;
        for (int i = 0; i < totalTimeSlot; i++)
        {
            timeSlotList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears every view's selection before selecting the clicked one, so only one slot is marked.
    /// </summary>
    private void onTimeSlotSelect(object selected)
    {
        TimeSlotView selectedTimeSlot = (TimeSlotView)selected;
        int totalTimeSlot = timeSlotList.Count;
        for (int i = 0; i < totalTimeSlot; i++)
        {
            timeSlotList[i].Deselect();
        }
        selectedTimeSlot.Select();

        acceptNewTimeSlotText.text = selectedTimeSlot.TimeSlotText;
        selectedSlot = selectedTimeSlot.TimeSlotValue;
    }

    public void OnAcceptTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
        sendSlotChangeResponse(true);
    }

    public void OnRejectTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        hidePopup();
        sendSlotChangeResponse(false);
    }

    /// <summary>
    /// Doesn't close the popup or send a response; it only asks the lobby for the available slots.
    /// </summary>
    public void OnCounterTimeSlot()
    {
        AudioObject.Instance.PlayButtonClick();
        TournamentLobbyController.Instance.RequestAvailableSlotList();
    }

    public PairingItem CurrentPairingItem
    {
        get { return myPairingItem; }
    }

    /// <summary>
    /// On a rejection, selectedSlot still carries whatever slot was last selected.
    /// </summary>
    private void sendSlotChangeResponse(bool accept)
    {
        if (onSelectCallback != null)
        {
            onSelectCallback();
        }

        TimeSlotChangeResponse slotChangeResponse = new TimeSlotChangeResponse();
        slotChangeResponse.tID = slotChangeRequest.tID;
        slotChangeResponse.tableNumber = slotChangeRequest.tableNumber;
        slotChangeResponse.currentRound = slotChangeRequest.currentRound;
        slotChangeResponse.selectedSlot = selectedSlot;
        slotChangeResponse.accept = accept;
        slotChangeResponse.respondedPlayerID = PlayerInfo.Instance.playerId;
        slotChangeResponse.categoryID = myPairingItem.categoryID;
        MessageHandler.Instance.SendMessage(slotChangeResponse, true);
        // Asks for a fresh pairing list after every response.
        TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
    }
}
