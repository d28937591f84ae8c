/*
 * Runs the tournament lobby scene: it builds the info view and the pairing, leaderboard and prize
 * panels, lays them out, and routes server responses to them. In portrait one panel shows at a
 * time behind a bottom bar; in landscape all three sit side by side. onSceneLoad must follow
 * Awake, because it reads the panels Awake created and fills TournamentItem, which almost every
 * handler reads. Pairing lists for the current round set the selected category, the player's
 * pairings per category and pairingData, and later result updates patch pairingData in place.
 * Time-slot handlers retry every 0.1 seconds until they have a pairing item to work with.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TournamentLobbyController : BaseController {
    TournamentInfoView infoView;
    TournamentBottomBar bottomBar;

    TournamentPairing pairing;
    TournamentLeaderboard leaderboard;
    TournamentPrizeInfoView prizeInfoView;

    /// <summary>
    /// Holds at most one pairing per category: the first pairing in each category of the
    /// current-round list that includes the local player.
    /// </summary>
    List<PairingItem> myCategoryPairings = new List<PairingItem>();
    PairingItem myPairingItem = null;

    List<Transform> panelList = new List<Transform>();

    /// <summary>
    /// Queue of incoming change requests. Only the head is shown, and the response popup's callback
    /// removes it.
    /// </summary>
    List<TimeSlotChangeRequest> timeSlotChangeRequests = new List<TimeSlotChangeRequest>();

    PairingListResponse pairingData;

    public TournamentItem TournamentItem { get; private set; }
    /// <summary>
    /// DateTime.Now.Ticks at the moment the last current-round pairing list was stored.
    /// </summary>
    public long PairingReceivedTime { get; private set; }

    /// <summary>
    /// Only the time of day in these values is meaningful; onSceneLoad builds them from hhmm
    /// integers.
    /// </summary>
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }

    public static TournamentLobbyController Instance {
        get { return (TournamentLobbyController)instance; }
    }

    /// <summary>
    /// ShowBusyCursor here is matched by HideBusyCursor near the end of onSceneLoad.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        PopupLayer.Instance.ShowBusyCursor();

        var menuBar = PrefabHandler.Instance.getNewPrefab<MenuBar>(layer1.transform);
        var infoIcon = PrefabHandler.Instance.getNewPrefab<InfoIcon>(layer1.transform);

        infoView = PrefabHandler.Instance.getNewPrefab<TournamentInfoView>(layer1.transform);
        pairing = PrefabHandler.Instance.getNewPrefab<TournamentPairing>(layer2.transform);
        leaderboard = PrefabHandler.Instance.getNewPrefab<TournamentLeaderboard>(layer2.transform);
        prizeInfoView = PrefabHandler.Instance.getNewPrefab<TournamentPrizeInfoView>(layer2.transform);

        // In portrait the panels sit above the bottom bar (panelY = bar height + 10); in landscape
        // they sit 10 units up. panelHeight reserves the info view's height plus 20.
        float panelY = 0;
        float panelHeight = infoView.GetComponent<RectTransform>().sizeDelta.y + 10f;
        if (!GlobalData.Instance.IsLandscape) {
            bottomBar = PrefabHandler.Instance.getNewPrefab<TournamentBottomBar>(layer1.transform);
            panelY = bottomBar.GetComponent<RectTransform>().sizeDelta.y;

            // Only portrait fills panelList, and SlidePanels switches among these three panels.
            panelList.Add(leaderboard.transform);
            panelList.Add(pairing.transform);
            panelList.Add(prizeInfoView.transform);
        }
        panelHeight += 10f;
        panelY += 10f;
        float scale = 1;
        if (GlobalData.Instance.IsLandscape) {
            // Scales the pairing panel so its width is 31.5% of the screen width. The same scale
            // goes to all three panels, so the three take 94.5% together.
            scale = GameConstants.TOTAL_SCREEN_WIDTH * 0.315f / pairing.transform.GetComponent<RectTransform>().sizeDelta.x;
        }
        pairing.SetSizeAndPosition(panelHeight, panelY, scale);
        leaderboard.SetSizeAndPosition(panelHeight, panelY, scale);
        prizeInfoView.SetSizeAndPosition(panelHeight, panelY, scale);
    }
    public override void onSceneLoad(Dictionary<string, object> loadData) {
        base.onSceneLoad(loadData);

        // loadData must contain a TournamentItem under "CurrentTournament"; a missing key throws.
        TournamentItem = (TournamentItem)loadData["CurrentTournament"];
        // The first callback runs on a category change: it clears myPairingItem and refreshes all
        // three panels. The second runs on search input and only filters the leaderboard and
        // pairing panels.
        infoView.SetData(TournamentItem, false, () => {
            myPairingItem = null;

            var category = infoView.SelectedCategory;
            var searchString = infoView.SearchString;

            infoView.CategoryPlayersCount = leaderboard.RefreshView(category, searchString);
            pairing.RefreshView(category, searchString);
            prizeInfoView.RefreshView(category);
        }, () => {
            var searchString = infoView.SearchString;

            leaderboard.OnSearchInput(searchString);
            pairing.OnSearchInput(searchString);
        });
        if (!GlobalData.Instance.IsLandscape) {
            TournamentBottomBar.BottomBarItems selectedItem;
            // Default tab: if startsIn is more than 1000, Leaderboard when joined and Prizes when
            // not; otherwise Pairing.
            if (TournamentItem.startsIn > 1000L) {
                if (TournamentItem.joined) {
                    selectedItem = TournamentBottomBar.BottomBarItems.Leaderboard;
                } else {
                    selectedItem = TournamentBottomBar.BottomBarItems.Prizes;
                }
            } else {
                selectedItem = TournamentBottomBar.BottomBarItems.Pairing;
            }

            bottomBar.Initiate(selectedItem, OnBottomBarItemSelect);
        } else {
            // Places three panels with four equal gaps. Example: screen 1000 and scaled panel 315
            // give a gap of (1000 − 945)/4 = 13.75, with centers at −328.75, 0 and 328.75.
            float panelWidth = ((RectTransform)pairing.transform).rect.width * pairing.transform.localScale.x;
            float distance = (GameConstants.TOTAL_SCREEN_WIDTH - (panelWidth * 3)) / 4;
            float xPos = panelWidth + distance;

            leaderboard.transform.SetXPos(-xPos);
            pairing.transform.SetXPos(0);
            prizeInfoView.transform.SetXPos(xPos);
        }

        // Restores the category last stored for this tournament id. A value of 0 or less means
        // none was stored, so the view's default stays.
        int categoryID = LocalStorageUtils.getIntValue($"TournamentCategory{TournamentItem.tID}");
        if (categoryID > 0) {
            infoView.SetCurrentCategory(categoryID, false);
        }

        PopupLayer.Instance.HideBusyCursor();

        // An unjoined tournament that still accepts registration opens registration at once.
        // Otherwise a joined player may get the wishing video once round 1 has started.
        if (!TournamentItem.joined && TournamentItem.canRegister) {
            OnTournamentRegisterClick(TournamentItem);
        } else if (TournamentItem.showWishingVideo && TournamentItem.joined && TournamentItem.currentRound == 1 && TournamentItem.startsIn <= 0) {
            // The stored flag limits the video to once per tournament on this device.
            if (!LocalStorageUtils.getBooleanValue($"WatchedWishingVideo{TournamentItem.tID}")) {
                PrefabHandler.Instance.getSingleTonPrefabs<WishingVideoPopup>(PopupLayer.Instance.Layer2).IsCysafenBDay = TournamentItem.isStanyBDay;
                PrefabHandler.Instance.getSingleTonPrefabs<WishingVideoPopup>(PopupLayer.Instance.Layer2).showPopup();
                LocalStorageUtils.storeLocally($"WatchedWishingVideo{TournamentItem.tID}", true);
            }
        }

        // startTime and endTime are hhmm integers, so 1430 gives 14:30. The end falls on day 15
        // when endTime > startTime and on day 16 otherwise, so an end at or before the start
        // counts as the next day. For example, 2200–0100 gives 22:00 on the 15th and 01:00 on the
        // 16th.
        int endMinutes = 16;
        if (TournamentItem.endTime > TournamentItem.startTime) {
            endMinutes--;
        }
        StartTime = new DateTime(1986, 2, 15, TournamentItem.startTime / 100, TournamentItem.startTime % 100, 0);
        EndTime = new DateTime(1986, 2, endMinutes, TournamentItem.endTime / 100, TournamentItem.endTime % 100, 0);
    }

    protected override void handleSingleChatView(SingleChat singleChat) {
        base.handleSingleChatView(singleChat);
    }

    public void OnTournamentLeaderboardResponse(TournamentLeaderboardResponse leaderboardResponse) {
        // With no category chosen, selects the first category whose leaderboard lists the local
        // player, or else the tournament's first category.
        if (infoView.SelectedCategory == null) {
            for (int i = 0, count = leaderboardResponse.categoryList.Count; i < count; i++) {
                TournamentLeaderboardCategory category = leaderboardResponse.categoryList[i];
                for (int j = 0, countj = category.playerList.Count; j < countj; j++) {
                    if (category.playerList[j].playerId == PlayerInfo.Instance.playerId) {
                        infoView.SetCurrentCategory(category.categoryID, false);
                        break;
                    }
                }
                if (infoView.SelectedCategory != null) {
                    break;
                }
            }
            if (infoView.SelectedCategory == null) {
                infoView.SetCurrentCategory(TournamentItem.categoryList[0].categoryID, false);
            }
        }
        infoView.CategoryPlayersCount = leaderboard.SetLeaderboardResponse(leaderboardResponse, TournamentItem.tID, infoView.SelectedCategory, infoView.SearchString);
    }

    /// <summary>
    /// Responses for other tournaments go to the base handler. Responses for another round of this
    /// tournament open the previous-games popup.
    /// </summary>
    public override void OnPairingListResponse(PairingListResponse pairingListResponse) {
        if (pairingListResponse.tournamentId != TournamentItem.tID) {
            base.OnPairingListResponse(pairingListResponse);
            return;
        }

        if (pairingListResponse.currentRound == TournamentItem.currentRound) {
            // Rebuilt from scratch on every current-round response.
            myCategoryPairings.Clear();
            int cCount = pairingListResponse.categoryList.Count;
            for (int i = 0; i < cCount; i++) {
                TournamentPairingCategory tournamentPairingCategory = pairingListResponse.categoryList[i];
                for (int j = 0, pairingCount = tournamentPairingCategory.pairingList.Count; j < pairingCount; j++) {
                    PairingItem pairingItem = tournamentPairingCategory.pairingList[j];
                    bool found = false;
                    // Checks team A, then team B, for the local player id.
                    for (int k = 0, countK = pairingItem.teamAPlayers.Count; k < countK; k++) {
                        if (pairingItem.teamAPlayers[k].playerId == PlayerInfo.Instance.playerId) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        for (int k = 0, countK = pairingItem.teamBPlayers.Count; k < countK; k++) {
                            if (pairingItem.teamBPlayers[k].playerId == PlayerInfo.Instance.playerId) {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found) {
                        if (infoView.SelectedCategory == null) {
                            infoView.SetCurrentCategory(tournamentPairingCategory.categoryID, false);
                        }
                        myCategoryPairings.Add(pairingItem);
                        // Stops at the first matching pairing, so each category adds at most one
                        // entry.
                        break;
                    }
                }
            }
            // Falls back to the tournament's first category only when the response had categories
            // but none of them included the player.
            if (cCount > 0 && infoView.SelectedCategory == null) {
                infoView.SetCurrentCategory(TournamentItem.categoryList[0].categoryID, false);
            }

            pairingData = pairingListResponse;
            PairingReceivedTime = DateTime.Now.Ticks;

            // Runs after the pairing panel is populated. A still-null myPairingItem marks the
            // player as not in the league, and the head of any queued change request is forced
            // open.
            pairing.SetPairingList(pairingData, TournamentItem, infoView.SelectedCategory, true, () => {
                if (myPairingItem == null) {
                    infoView.NotPartOfLeague = true;
                }
                if (timeSlotChangeRequests.Count > 0) {
                    OnTimeSlotChangeRequest(timeSlotChangeRequests[0], true);
                }
            }, infoView.SearchString);

            // Refreshes the watch-all popup only if it has been created and is open.
            if (PrefabHandler.Instance.HasInstantiatedPrefab<TournamentWatchAllPlayersPopup>()) {
                var popup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>();
                if (popup != null && popup.IsOpen) {
                    popup.SetData(TournamentItem, pairingData);
                }
            }
        } else {
            ShowPreviousGamesPopup(pairingListResponse, TournamentItem);
        }
    }

    public void OnTournamentPrizeInfoList(TournamentPrizeInfoList prizeInfoList) {
        prizeInfoView.SetTournamentPrizeList(prizeInfoList, infoView.SelectedCategory);
    }

    /// <summary>
    /// Needs a selected category and a non-null myPairingItem.
    /// </summary>
    public void SendCancelTimeSlotRequests() {
        CancelTimeSlotRequest cancelTimeSlotRequest = new CancelTimeSlotRequest() {
            tID = TournamentItem.tID,
            categoryID = infoView.SelectedCategory.categoryID,
            currentRound = TournamentItem.currentRound,
            tableNumber = myPairingItem.tableNumber
        };
        MessageHandler.Instance.SendMessage(cancelTimeSlotRequest);
    }

    public void RequestAvailableSlotList() {
        AvailableTimeSlotRequest availableSlotRequest = new AvailableTimeSlotRequest();
        availableSlotRequest.tID = TournamentItem.tID;
        MessageHandler.Instance.SendMessage(availableSlotRequest);
    }

    public void ShowRequestedTimeSlotDisplayPopup(PairingItem pairingItem) {
        RequestedTimeSlotDisplayPopup requestedTimeSlotDisplayPopup = PrefabHandler.Instance.getSingleTonPrefabs<RequestedTimeSlotDisplayPopup>(PopupLayer.Instance.Layer2);
        requestedTimeSlotDisplayPopup.SetData(TournamentItem, pairingItem);
        requestedTimeSlotDisplayPopup.showPopup();
    }

    public void RequestCurrentRoundPairingList() {
        RequestPairingList(TournamentItem.currentRound, TournamentItem.tID);
    }

    /// <summary>
    /// Round 1 has no previous round, so nothing is sent. An earlier-round response reaches
    /// ShowPreviousGamesPopup through OnPairingListResponse.
    /// </summary>
    public void RequestPreviousRoundPairingList() {
        if (TournamentItem.currentRound > 1) {
            RequestPairingList(TournamentItem.currentRound - 1, TournamentItem.tID);
        }
    }

    public void OnAvailableTimeSlots(AvailableTimeSlotResponse availableTimeSlot) {
        PairingItem myPair;
        // An open response popup's pairing takes precedence over the player's own pairing.
        if (PrefabHandler.Instance.HasInstantiatedPrefab<TimeslotChangeResponsePopup>() && PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>().IsOpen) {
            myPair = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>().CurrentPairingItem;
        } else {
            myPair = myPairingItem;
        }
        if (myPair != null) {
            TimeslotChangeRequestPopup timeslotChangeRequestPopup = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeRequestPopup>(PopupLayer.Instance.Layer2);
            timeslotChangeRequestPopup.SetData(availableTimeSlot, TournamentItem, myPair, myCategoryPairings);
            timeslotChangeRequestPopup.showPopup();
        } else {
            // With no pairing yet, retries after 0.1 seconds and keeps doing so until one is
            // available.
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                OnAvailableTimeSlots(availableTimeSlot);
            });
        }
    }

    public void OnTimeSlotChangeRequest(TimeSlotChangeRequest slotChangeRequest, bool forceShow = false) {
        // A request already in the queue, as judged by List.Contains, is not added again.
        if (!timeSlotChangeRequests.Contains(slotChangeRequest)) {
            timeSlotChangeRequests.Add(slotChangeRequest);
        }
        // While an earlier request is pending, new ones only queue; forceShow bypasses this when
        // the head is replayed.
        if (!forceShow && timeSlotChangeRequests.Count > 1) {
            return;
        }

        if (myPairingItem != null) {
            TimeslotChangeResponsePopup timeslotChangeResponsePopup = PrefabHandler.Instance.getSingleTonPrefabs<TimeslotChangeResponsePopup>(PopupLayer.Instance.Layer2);
            // SetData returns whether the popup should be shown. Its callback dequeues the head
            // when invoked.
            if (timeslotChangeResponsePopup.SetData(timeSlotChangeRequests[0], TournamentItem, myCategoryPairings, () => {
                timeSlotChangeRequests.RemoveAt(0);
            })) {
                timeslotChangeResponsePopup.showPopup();
            }
        } else {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                OnTimeSlotChangeRequest(slotChangeRequest, true);
            });
        }
    }

    public void OnTimeSlotChangeResponse(TimeSlotChangeResponse slotChangeResponse) {
        if (myPairingItem != null) {
            string title, message;
            int cCount = TournamentItem.categoryList.Count;
            string category = "";
            int i;
            // Prefixes the title with "Name - " when the category is found; otherwise the prefix
            // stays empty.
            for (i = 0; i < cCount; i++) {
                if (TournamentItem.categoryList[i].categoryID == slotChangeResponse.categoryID) {
                    category = $"{TournamentItem.categoryList[i].categoryName} - ";
                    break;
                }
            }

            if (slotChangeResponse.accept) {
                title = $"{category}Change Accepted";
                // Slots are minute offsets from StartTime, printed in 12-hour form, so StartTime
                // 14:00 with slot 30 gives "02:30 PM". An accept shows the requested slot; a
                // reject shows the player's current slot.
                message = $"Your opponent has Accepted your request. Your game starts at\n{StartTime.AddMinutes(slotChangeResponse.selectedSlot).ToString("hh:mm tt")}";
            } else {
                title = $"{category}Change Rejected";
                message = $"Your opponent has Rejected your request. Your game starts at\n{StartTime.AddMinutes(myPairingItem.selectedTimeSlot).ToString("hh:mm tt")}";
            }
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            informationPopup.SetMessage(title, message, "Okay");
            informationPopup.showPopup();
            // Fetches the current pairing list so the panel shows the outcome.
            RequestCurrentRoundPairingList();
        } else {
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                OnTimeSlotChangeResponse(slotChangeResponse);
            });
        }
    }

    public void OnTournamentResultUpdate(TournamentResultUpdate resultUpdate) {
        // Requires pairingData from an earlier pairing list. Updates for other rounds are ignored.
        if (resultUpdate.pairing.round == pairingData.currentRound) {
            foreach (var category in pairingData.categoryList) {
                if (category.categoryID == resultUpdate.pairing.pairingItem.categoryID) {
                    for (int i = 0, count = category.pairingList.Count; i < count; i++) {
                        // Within the matching category, replaces the pairing with the same table
                        // number. With no match, the list stays unchanged.
                        if (category.pairingList[i].tableNumber == resultUpdate.pairing.pairingItem.tableNumber) {
                            category.pairingList[i] = resultUpdate.pairing.pairingItem;
                            break;
                        }
                    }
                    break;
                }
            }

            pairing.OnResultUpdate(resultUpdate, infoView.SearchString);
            if (PrefabHandler.Instance.IsOpen<ProfileViewPopUp>()) {
                PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp>().OnTournamentResultUpdate(resultUpdate);
            }
            if (PrefabHandler.Instance.IsOpen<TournamentWatchAllPlayersPopup>()) {
                PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>().OnTournamentResultUpdate(resultUpdate);
            }
        }
    }

    /// <summary>
    /// isPreselection skips the slide animation for the tab chosen at start. Prizes has no snap to
    /// the player's own position.
    /// </summary>
    void OnBottomBarItemSelect(TournamentBottomBar.BottomBarItems selectedItem, bool isPreselection) {
        switch (selectedItem) {
            case TournamentBottomBar.BottomBarItems.Leaderboard:
                ViewUtils.SlidePanels(panelList, leaderboard.transform, !isPreselection);
                leaderboard.SnapToMyPosition();
                break;
            case TournamentBottomBar.BottomBarItems.Pairing:
                ViewUtils.SlidePanels(panelList, pairing.transform, !isPreselection);
                pairing.SnapToMyPosition();
                break;
            case TournamentBottomBar.BottomBarItems.Prizes:
                ViewUtils.SlidePanels(panelList, prizeInfoView.transform, !isPreselection);
                break;
        }
    }

    public PairingItem MyPairingItem {
        get { return myPairingItem; }
        // Setting null marks the player as not in the league; a non-null value shows its table
        // number in the info view.
        set {
            myPairingItem = value;
            if (value == null) {
                infoView.NotPartOfLeague = true;
            } else {
                infoView.SetTableNumber = value.tableNumber;
            }
        }
    }

    public TournamentCategory SelectedCategory {
        get { return infoView.SelectedCategory; }
    }

    public void ShowWatchAllTournamentPlayersPopup() {
        TournamentWatchAllPlayersPopup tournamentWatchAllPlayersPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentWatchAllPlayersPopup>(PopupLayer.Instance.Layer2);
        tournamentWatchAllPlayersPopup.showPopup();
        tournamentWatchAllPlayersPopup.SetData(TournamentItem, pairingData);
    }

    /// <summary>
    /// Ignores tournamentID and always returns this lobby's tournament.
    /// </summary>
    protected override TournamentItem getTournamentItem(long tournamentID) {
        return TournamentItem;
    }

    public override void ShowInfoPopup() {
        BaseController.Instance.ShowTournamentInfoPopup(TournamentItem, SelectedCategory, "");
    }

    public override void OnBackButtonClicked() {
        TakeUserToLobby(null);
    }
    public override void OnExitClick() {
        TakeUserToLobby(null);
    }
}
