/*
 * Shows a player's profile in one of two modes. SetData(ProfileInfoResponse) fills the general
 * view with a summary panel and per-format statistics tables. SetData(AllMyRoundsResponse,
 * TournamentItem) fills the tournament view with one game panel and one bottom-bar button for each
 * category that has games. Both modes run addPersonalDetails for the header and then
 * showPopupInDetail, which resizes the popup and can stop before the detailed sections during a
 * live game. Each mode clears the other's stored response, so only one is held at a time;
 * SetData(MyProfile) uses it to re-render the current mode. Panels, buttons and tables created for
 * extra entries are kept and reused on later calls.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using YoutubePlayer;

public class ProfileViewPopUp : BasePopup {
    [SerializeField]
    Image profilePicture;

    [SerializeField]
    Text fideRating, userAge, userAddress, userDateOfJoin, userInfo;

    [SerializeField]
    GameObject userSubscriptionHolder, editImage, progressButton, gameRequestButton;

    [SerializeField]
    VideoVolumeBar volumeBar;

    [SerializeField]
    GameObject gold, silver, bronze, otherUserSpecific;

    [SerializeField]
    Transform statisticsListHolder;

    [SerializeField]
    GameObject statisticsPanel, gameLinkPanel, downloadAllGamesButton, downloadCertificateButton;

    [SerializeField]
    List<TournamentPairing> tournamentGamesList;

    [SerializeField]
    GameObject bottomBar;

    [SerializeField]
    List<BottomBarButton> categoryButtonList;

    /// <summary>
    /// Set only in the general mode. It decides whether SetData(MyProfile) and
    /// editUserInformationPopup treat the popup as the general view.
    /// </summary>
    private ProfileInfoResponse profileResponse;
    private GlobalOrAcademyPanel highLevelAcademyStatistics;
    private AllMyRoundsResponse allMyRounds;
    private TournamentItem tournamentItem;

    /// <summary>
    /// Index 0 holds the totals table; index n holds the table for game format n.
    /// </summary>
    private List<StatisticsTable> statisticsTableList = new List<StatisticsTable>();
    private long selectedPlayerID;
    private string sessionID = "", myName = "";
    private List<int> myInstitutionIdList;
    /// <summary>
    /// Runs parallel to tournamentGamesList, so a button index selects the matching panel to slide
    /// to.
    /// </summary>
    List<Transform> tournamentGamesTransformList = new List<Transform>();
    private int rating;
    private long fbID;
    private int profilePicType;

    /// <summary>
    /// False until the first category selection after SetData, so the initial panel placement is
    /// not animated.
    /// </summary>
    private bool animatePanelSlide;

    private const int MAX_HEIGHT = 780;
    private const int MIN_HEIGHT = 20;
    private const int INCREMENT_HEIGHT = 360;
    private const int PANEL_WIDTH = 630;
    private const int position_increment = -30;

    protected override void Awake()
	{
		base.Awake();
        // The first serialized pairing panel is the template that later clones are copied from;
        // its transform is registered here so both lists start aligned.
        tournamentGamesTransformList.Add(tournamentGamesList[0].transform);
	    // The chosen volume is stored only during tournaments. The tournament view reads it back
	    // from the same key.
	    volumeBar.VolumeChangeCallback = (data) => {
            if (GameTableController.Instance.IsTournament) {
                LocalStorageUtils.storeLocally("opponentVolume", (float)data);
            }
        };
	}

	/// <summary>
	/// Merges the edited profile into whichever response is held and re-renders through the
	/// matching overload. One of the other SetData overloads must have run first, otherwise
	/// allMyRounds is null here.
	/// </summary>
	public void SetData(MyProfile myProfile) {
        if (profileResponse != null) {
            profileResponse.myProfile = myProfile;
            SetData(profileResponse);
        } else {
            allMyRounds.selectedPlayer.name = myProfile.name;
            allMyRounds.selectedPlayer.fideRating = myProfile.fideRating;
            allMyRounds.selectedPlayer.profilePicType = myProfile.profileImageType;
            allMyRounds.dob = myProfile.dob;
            allMyRounds.city = myProfile.city;
            allMyRounds.state = myProfile.state;
            allMyRounds.description = myProfile.description;
            SetData(allMyRounds, tournamentItem);
        }
	}

	public void SetData(AllMyRoundsResponse allMyRounds, TournamentItem tournamentItem) {
	    // clearStatistics also nulls profileResponse, which switches SetData(MyProfile) over to
	    // this tournament path.
	    clearGamesTable();
	    clearStatistics();

	    this.allMyRounds = allMyRounds;
	    this.tournamentItem = tournamentItem;

	    gameLinkPanel.SetActive(true);
	    // The volume bar is offered when the tournament has video, and addPersonalDetails
	    // additionally hides it on the viewer's own profile.
	    addPersonalDetails(allMyRounds.selectedPlayer.playerId, allMyRounds.selectedPlayer.institutionIdList,
	        allMyRounds.sessionId, allMyRounds.selectedPlayer.name, allMyRounds.selectedPlayer.fideRating,
            allMyRounds.selectedPlayer.fbId, allMyRounds.selectedPlayer.profilePicType,
            allMyRounds.dob, allMyRounds.city, allMyRounds.state, allMyRounds.description,
            tournamentItem.videoEnabled, LocalStorageUtils.getFloatValue("opponentVolume"));

	    // In compact mode the game link panel stays active, but no download buttons or game panels
	    // are set up.
	    if (!showPopupInDetail()) {
	        return;
	    }

        {
            //set download game button status
            float xPos = 0;
            downloadAllGamesButton.SetActive(false);
            downloadCertificateButton.SetActive(false);

            // The viewer's own profile always offers the game download, plus the certificate once
            // the tournament is completed. Other players' games are offered when the current
            // institution is 1, or to users with type above 1 who share an institution with that
            // player.
            if (allMyRounds.selectedPlayer.playerId == PlayerInfo.Instance.playerId) {
                downloadAllGamesButton.SetActive(true);
                if (tournamentItem.isCompleted) {
                    downloadCertificateButton.SetActive(true);
                    // The download-all button is moved to the mirror position of the certificate
                    // button, so the two sit symmetrically; otherwise xPos stays 0.
                    xPos = -downloadCertificateButton.transform.localPosition.x;
                }
            } else if (GlobalData.Instance.CurrentInstitutionID == 1) {
                downloadAllGamesButton.SetActive(true);
            } else if (PlayerInfo.Instance.userType > 1) {
                //check if user is coach of the opponent
                foreach (int institutionId in PlayerInfo.Instance.myInstitutionList) {
                    if (allMyRounds.selectedPlayer.institutionIdList.Contains(institutionId)) {
                        downloadAllGamesButton.SetActive(true);
                        break;
                    }
                }
            }


            //set top offset
            int initialOffset = downloadAllGamesButton.activeSelf ? -70 : 0;
            ViewUtils.SetXPos(downloadAllGamesButton.transform, xPos);

            //set games to display
            int gameListCount = 0;
            // Games are grouped by category ID, scanning the whole game list once per category.
            // Categories without games get no panel and no button, so gameListCount is a dense
            // index across panels and buttons.
            foreach (TournamentCategory category in tournamentItem.categoryList) {
                List<TournamentRoundPairing> trPairing = new List<TournamentRoundPairing>();
                for (int i = 0, n = allMyRounds.gameList.Count; i < n; i++) {
                    TournamentRoundPairing pairing = allMyRounds.gameList[i];
                    if (pairing.pairingItem.categoryID == category.categoryID) {
                        trPairing.Add(pairing);
                    }
                }

                if (trPairing.Count > 0) {
                    TournamentPairing tp;
                    BottomBarButton bb;
                    // Existing panels and buttons are reused first; beyond that, the template at
                    // index 0 is cloned into the same parent. This assumes categoryButtonList
                    // holds at least as many buttons as tournamentGamesList.
                    if (tournamentGamesList.Count > gameListCount) {
                        tp = tournamentGamesList[gameListCount];
                        bb = categoryButtonList[gameListCount];
                    } else {
                        tp = Instantiate<TournamentPairing>(tournamentGamesList[0], tournamentGamesList[0].transform.parent, false);
                        tournamentGamesList.Add(tp);
                        tournamentGamesTransformList.Add(tp.transform);

                        bb = Instantiate<BottomBarButton>(categoryButtonList[0], categoryButtonList[0].transform.parent, false);
                        categoryButtonList.Add(bb);
                    }

                    // Only the first category's panel starts visible; the others are reached by
                    // sliding through bottomBarButtonSelect.
                    tp.gameObject.SetActive(gameListCount == 0);
                    tp.SetPairingData(1000, tournamentItem, trPairing, "");

                    float points = 0;

                    // Only statuses above 1 score. Status 4 is a draw worth 0.5; status 2 credits
                    // team A and status 3 credits the other team, as decided by whether the
                    // selected player is in teamAPlayers.
                    foreach (TournamentRoundPairing pairing in trPairing) {
                        if (pairing.pairingItem.gameStatus > 1) {
                            if (pairing.pairingItem.gameStatus == 4) { //draw
                                points += 0.5f;
                            } else {
                                bool isTeamA = false;
                                foreach (TournamentPlayer player in pairing.pairingItem.teamAPlayers) {
                                    if (player.playerId == allMyRounds.selectedPlayer.playerId) {
                                        isTeamA = true;
                                        break;
                                    }
                                }

                                if ((isTeamA && pairing.pairingItem.gameStatus == 2) || (!isTeamA && pairing.pairingItem.gameStatus == 3)) {
                                    points += 1;
                                }
                            }
                        }
                    }

                    // The denominator counts every game in the category, including unscored ones.
                    // For example, a win, a draw and one unfinished game read "1.5 / 3".
                    int totalPoints = trPairing.Count;
                    var catName = "<b>" + category.categoryName + "</b>\nPoints : <b>" + points + " / " + totalPoints + "</b>";
                    
                    // The button receives gameListCount as its index; bottomBarButtonSelect later
                    // uses that index to find the panel in tournamentGamesTransformList.
                    bb.ShowButton(gameListCount, catName,
                        new CommonUtils.GenericCallbackWithData(bottomBarButtonSelect));

                    gameListCount++;
                }
            }

            // With no categories to show, the template panel is displayed with a null pairing list
            // and only its top offset is adjusted, since there is no bottom bar to leave room for.
            if (gameListCount <= 0) {
                //different title options
                tournamentGamesList[0].SetPairingData(0, tournamentItem, null, "");
                tournamentGamesList[0].gameObject.SetActive(true);
                float xOffsetMax = ((RectTransform) tournamentGamesTransformList[0]).offsetMax.x;
                ((RectTransform) tournamentGamesTransformList[0]).offsetMax = new Vector2(xOffsetMax, initialOffset);
            } else {
                //display bottom bar
                bottomBar.SetActive(true);

                //show panels
                foreach (RectTransform rt in tournamentGamesTransformList) {
                    // The top edge drops by 70 when the download row is visible; the bottom offset
                    // of 110 keeps panels clear of the bottom bar.
                    rt.offsetMax = new Vector2(rt.offsetMax.x, initialOffset);
                    rt.offsetMin = new Vector2(rt.offsetMin.x, 110);
                }

                //set category button data
                float width = ((RectTransform) bottomBar.transform).rect.width;
                // This splits the bar evenly into centred slots. For example, a width of 600 with
                // 3 categories gives widths of 200 at x = -200, 0 and 200.
                float singleWidth = width / gameListCount;
                float xPosition = (singleWidth - width) * .5f;
                for (int i = 0; i < gameListCount; i++) {
                    ViewUtils.SetWidth(categoryButtonList[i].transform, singleWidth);
                    ViewUtils.SetXPos(categoryButtonList[i].transform, xPosition);
                    xPosition += singleWidth;
                }

                categoryButtonList[0].SelectButton(false);
            }
        }

        // Later selections see true, because bottomBarButtonSelect sets the flag after each slide,
        // so only the next slide after a fresh SetData skips animation.
        animatePanelSlide = false;
    }

    public void OnTournamentResultUpdate(TournamentResultUpdate resultUpdate) {
        // Every panel is updated, including hidden ones, so switching categories later shows
        // current results.
        foreach (TournamentPairing tp in tournamentGamesList) {
            tp.OnResultUpdate(resultUpdate, "");
        }
    }

    public void SetData(ProfileInfoResponse response) {
        if(highLevelAcademyStatistics == null)
        {
            // The summary panel is created once and reused on later calls.
            highLevelAcademyStatistics = PrefabHandler.Instance.getNewPrefab<GlobalOrAcademyPanel>(statisticsListHolder, true);
        }
        // This nulls allMyRounds and tournamentItem, leaving the general mode as the one
        // SetData(MyProfile) refreshes.
        clearGamesTable();
        profileResponse = response;

        // On a game table, the volume bar depends on AmIOnlineCoach, with a starting volume of 0.
        addPersonalDetails(response.selectedPlayerId, response.myProfile.institutionIdList, response.sessionId, response.myProfile.name,
            response.myProfile.fideRating, response.myProfile.fbID, response.myProfile.profileImageType, 
            response.myProfile.dob, response.myProfile.city, response.myProfile.state, response.myProfile.description,
            BaseController.Instance is GameTableController ? GameTableController.Instance.AmIOnlineCoach : false, 0);

        if (showPopupInDetail()) {
            statisticsPanel.SetActive(true);
            addStatistics();
        }
    }

    void addPersonalDetails(long playerID, List<int> institutionIdList, string sessionId, string myName, int fideRating, long fbId, int profilePicType, string dob, 
        string city, string state, string description, bool showVolumeBar, float volume) {

        // Resets every header field and button first, so nothing from a previously shown player
        // remains.
        clearAll();

        showVolumeBar = showVolumeBar && !playerID.Equals(PlayerInfo.Instance.playerId);

        // These values are kept for the chat, progress, game request, download and edit handlers,
        // which run after this call returns.
        this.selectedPlayerID = playerID;
        this.myInstitutionIdList = institutionIdList;
        this.sessionID = sessionId;
        this.myName = myName;
        this.rating = fideRating;
        this.fbID = fbId;
        this.profilePicType = profilePicType;

        var descriptionList = new List<Text>();
        // Lines are collected in display order, so only fields that have values take part in the
        // vertical layout below.
        HeaderText = myName;

        // If the user is unrated they will always have a FIDE rating as 0
        if (fideRating > 0) {
            this.fideRating.text = "FIDE : " + fideRating;
            descriptionList.Add(this.fideRating);
        }

        if (!string.IsNullOrEmpty(dob)) {
            // Expects a year-month-day date with hyphens, optionally followed by a space and more
            // text; a malformed value makes int.Parse or DateTime throw.
            var strs = dob.Split(' ')[0].Split('-');
            int day = int.Parse(strs[2]), month = int.Parse(strs[1]), year = int.Parse(strs[0]);
            DateTime dt = new DateTime(year, month, day);
            //calculate age
            TimeSpan ts = DateTime.Now.Subtract(dt);
            // Age is the number of elapsed days divided by 365, truncated to whole years.
            int days = (int) (ts.TotalDays / 365.0);
            userAge.text = "Age :  " + days + " yrs";
            descriptionList.Add(userAge);
			

		}
		
		string address = "";
		if (!string.IsNullOrEmpty(city)) {
		    address = city;
		}

		if (!string.IsNullOrEmpty(state)) {
		    // The state code is resolved to a name through the India state list and joined to the
		    // city with ", ".
		    address = address + (address.Length > 0 ? ", " : "") + GlobalData.Instance.GetStateDetails(ValueConstants.COUNTRY_INDIA, state).stateName;
		}

		if (address.Length > 0) {
		    userAddress.text = address;
            descriptionList.Add(userAddress);
        }

		// Without a description, all lines move down 35 to fill the space the description would
		// use.
		int descY = -35;

		if (!string.IsNullOrEmpty(description)) {
			userInfo.text = description;
			descY = 0;
		}

        //adjust the position
		int yInterval = 35;
		// This centres the lines around descY, 35 apart, with integer division. For example, three
		// lines with a description sit at 35, 0 and -35; without one, they sit at 0, -35 and -70.
		int yPos = (descriptionList.Count - 1)*yInterval/2 + descY;
        for (int i = 0; i < descriptionList.Count; i++) {
            ViewUtils.SetYPos(descriptionList[i].transform, yPos);
	        yPos -= yInterval;
	    }

		// Outside a game table, the own profile gets the edit icon and another player's profile
		// gets the game request button. The progress button ends up active in both cases. On a
		// game table, everything is hidden except the volume bar when allowed.
		if (!(BaseController.Instance is GameTableController)) {
		    if (PlayerInfo.Instance.playerId == playerID) {
		        editImage.SetActive(true);
		        progressButton.SetActive(true);
		    } else {
		        gameRequestButton.SetActive(true);
		        otherUserSpecific.SetActive(true);
		    }
		    progressButton.SetActive(true);
		} else {
			editImage.SetActive (false);
			progressButton.SetActive (false);
			gameRequestButton.SetActive (false);
			otherUserSpecific.SetActive (false);
			volumeBar.gameObject.SetActive(showVolumeBar);
		    volumeBar.SetVolume(volume);
        }

		ImageHandler.Instance.DownloadProfilePic(playerID, fbId, profilePicType, profilePicture, true);
	}

    /// <summary>
    /// Determines whether the profile popup is shown in full size or in reduced size
    /// </summary>
    /// <returns></returns>
    private bool showPopupInDetail() {
        // Outside a game table the result is always true; on one it is true only for spectators or
        // finished games. As a side effect, the popup height is set to 1240 or 340 and the view is
        // refreshed.
        bool showPopupInDetail = true;
        if (BaseController.Instance is GameTableController) {
            if (GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete) {
                showPopupInDetail = true;
            } else {
                showPopupInDetail = false;
            }
        }

        popupSize.y = showPopupInDetail ? 1240 : 340;
        updateView();

        return showPopupInDetail;
    }

    void addStatistics() {
        highLevelAcademyStatistics.SetData(profileResponse, new CommonUtils.GenericCallbackWithData(onShowFullDetials));
        List<GameFormatStatistics> gameFormatStatistics = profileResponse.academyStatistics;
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        int gameFormatStatisticsCount = gameFormatStatistics.Count;
        int statisticsCount = statisticsTableList.Count;
        // The extra 1 is the totals table at index 0. For example, 4 formats with 2 existing
        // tables creates 3 more, giving 5.
        int diffCount = gameFormatStatisticsCount - statisticsCount + 1;

        if(diffCount > 0)
        {
            List<StatisticsTable> temporaryList = PrefabHandler.Instance.getPrefabList<StatisticsTable>(diffCount, statisticsListHolder, true);
            for (int i = 0; i < diffCount; i++)
                statisticsTableList.Add(temporaryList[i]);
        }

        int totalWW = 0, totalWB = 0, totalLW = 0, totalLB = 0, totalDW = 0, totalDB = 0;

        for (int i = 0; i < gameFormatStatisticsCount; i++) {
            // Table i+1 receives the entry whose gameFormat equals i+1, paired with
            // abFeatures.gameFormatList[i]; if no entry matches, that table keeps its old data.
            for (int fs = 0; fs < gameFormatStatisticsCount; fs++) {
                if ((i+1) == gameFormatStatistics[fs].winRatio.gameFormat) {
                    statisticsTableList[i+1].SetData(gameFormatStatistics[fs], abFeatures.gameFormatList[i]);
                    break;
                }
            }

            // Totals add up every entry in list order, whether or not a table matched it.
            WinRatioStatistics currWinLossStatistics = gameFormatStatistics[i].winRatio;
            totalWW += currWinLossStatistics.ww;
            totalWB += currWinLossStatistics.wb;
            totalLW += currWinLossStatistics.lw;
            totalLB += currWinLossStatistics.lb;
            totalDW += currWinLossStatistics.dw;
            totalDB += currWinLossStatistics.db;
        }

        statisticsTableList[0].SetTotalData(totalWW, totalWB, totalLW, totalLB, totalDW, totalDB);
        // The view starts in summary mode, with the totals and format tables hidden.
        onShowFullDetials(false);
    }

    void onShowFullDetials(object showFullDetails) {
        // The summary panel and the tables swap visibility. Only tables 0 through GetDisplayCount
        // are toggled, so statisticsTableList needs at least that many plus one entries.
        highLevelAcademyStatistics.gameObject.SetActive(!((bool)showFullDetails));
        int count = highLevelAcademyStatistics.GetDisplayCount;
        for (int i = 0; i < (count+1); i++)
        {
            statisticsTableList[i].gameObject.SetActive((bool)showFullDetails);
        }
    }

    public void OnImageClick() {
        if(!(BaseController.Instance is GameTableController))
        {
            editUserInformationPopup();
        }
        TrackingUtility.Instance.LogEvent("ClickedProfilePicFromProfile", "ProfileView", "", "", "");
    }

    public void editUserInformationPopup() {
        // On the own profile in tournament mode there is no held response, so the profile is
        // requested first; otherwise the edit popup opens directly with the held profile.
        if (selectedPlayerID.Equals(PlayerInfo.Instance.playerId)) {
            AudioObject.Instance.PlayButtonClick();
            if (profileResponse == null)
                BaseController.Instance.SendViewProfileRequest(selectedPlayerID, true);
            else
                BaseController.Instance.OpenEditProfilePopup(profileResponse.myProfile);
        } else if (PlayerInfo.Instance.playerId == 1 ||
                PlayerInfo.Instance.userType > 1 &&
                (GlobalData.Instance.CurrentInstitutionID == 1 ||
                    myInstitutionIdList != null && myInstitutionIdList.Contains(GlobalData.Instance.CurrentInstitutionID))) {
            //if you are the developer/admin, are an academy coach/owner and are either the owner of the academy or of this player
            AudioObject.Instance.PlayButtonClick();
            // Other players are opened for player 1, or for users with type above 1 whose current
            // institution is 1 or is one of the selected player's institutions; && binds tighter
            // than ||, which groups these conditions.
            BaseController.Instance.SendGetSinglePlayerProfile(selectedPlayerID);
        }

        TrackingUtility.Instance.LogEvent("ClickedPenIcon", "ProfileView", "", "", "");
    }

    void showSubscription(MyStorePackage storePackageResponse) {
        // Only these exact package names light a badge; any other name leaves all three hidden.
        if (storePackageResponse.packageName == "Gold") {
            gold.SetActive(true);
        } else if (storePackageResponse.packageName == "Silver") {
            silver.SetActive(true);
        } else if (storePackageResponse.packageName == "Bronze") {
            bronze.SetActive(true);
        }
    }

    void clearAll() {
        fideRating.text = "";
        userAge.text = "";
        userAddress.text = "";
        userInfo.text = "";
        userDateOfJoin.text = "";
        editImage.SetActive(false);
        gold.SetActive(false);
        silver.SetActive(false);
        bronze.SetActive(false);
        volumeBar.gameObject.SetActive(false);
        progressButton.SetActive(false);
        gameRequestButton.SetActive(false);
        otherUserSpecific.SetActive(false);
        profilePicture.sprite = CommonSprites.Instance.SingleProfilePicBig;
    }

    void clearStatistics() {
        // The summary panel and the tables are only hidden, so addStatistics can reuse them.
        if (highLevelAcademyStatistics != null)
            highLevelAcademyStatistics.gameObject.SetActive(false);
        foreach (StatisticsTable statistics in statisticsTableList) {
            statistics.gameObject.SetActive(false);
        }
        statisticsPanel.SetActive(false);

        profileResponse = null;
    }

    void clearGamesTable() {
        // Cloned panels and buttons are only hidden, so later tournament calls can reuse them.
        foreach (TournamentPairing tp in tournamentGamesList) {
            tp.gameObject.SetActive(false);
        }

        foreach (BottomBarButton bb in categoryButtonList) {
            bb.gameObject.SetActive(false);
        }
        
        bottomBar.SetActive(false);

        gameLinkPanel.SetActive(false);
        allMyRounds = null;
        tournamentItem = null;
    }

    public void onClickChatIcon() {
        AudioObject.Instance.PlayButtonClick();
        ChatGroup chatGroup = SQLConnection.Instance.GetSingleUserChatGroup(selectedPlayerID);
        // An existing local chat group opens in the chat screen, either directly or by switching
        // scene with the group ID. Otherwise a new chat is requested, and the popup stays open in
        // that case.
        if (chatGroup != null) {
            if (BaseController.Instance is ChatController) {
                ChatController.Instance.ChangeScreenToChatPanel(chatGroup, true);
            } else {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("ChatGroupID", chatGroup.groupId);
                Scene0Controller.SwitchScene((short)GlobalData.Scenes.SCENE_INDEX_CHAT, param);
            }

            hidePopup();
        } else {
            BaseController.Instance.InitiateSingleChat(selectedPlayerID, GlobalData.Instance.CurrentInstitutionID);
        }
    }

    public void OnProgressClick() {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnShowProgressPopup(selectedPlayerID);
    }

    public void OnNewGameRequestClick() {
        AudioObject.Instance.PlayButtonClick();
        // The opponent is rebuilt from the fields saved by addPersonalDetails, so this works in
        // either mode.
        BasePlayer player = new LobbyPlayer();
        player.playerId = selectedPlayerID;
        player.sessionId = sessionID;
        player.name = myName;
        player.rating = rating;
        player.fbId = fbID;
        player.profilePicType = profilePicType;
        BaseController.Instance.ShowCreateWarPopup(preselectOpponent: player);
    }

    void bottomBarButtonSelect(object button) {
        BottomBarButton bb = (BottomBarButton) button;
        // All buttons are deselected; the tapped button's own state is left to BottomBarButton.
        foreach (BottomBarButton bar in categoryButtonList) {
            bar.Deselect();
        }

        ViewUtils.SlidePanels(tournamentGamesTransformList, tournamentGamesTransformList[bb.ButtonIndex], animatePanelSlide);
        animatePanelSlide = true;
    }

    public void OnDownloadAllGamesClick() {
        AudioObject.Instance.PlayButtonClick();
        // tournamentItem is set only in tournament mode, which is the only mode where this button
        // is activated.
        BaseController.Instance.ExportTournamentGames(tournamentItem.tID, selectedPlayerID, myName);
    }

    public void OnDownloadCertificateClick() {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.DownloadCertificate(tournamentItem);
    }

    public override void hidePopup() {
        base.hidePopup();
        TrackingUtility.Instance.LogEvent("ClosedEditProfilePopUp", "EditProfileView", "", "", "0");
    }
}
