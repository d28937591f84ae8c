/*
 * Runs the lobby scene. On load it builds the lobby's button, menu, logo and close prefabs on two
 * layers, opens the popup that the load data asks for, and checks for pending live games, a season
 * change and stale profile data. After that it answers server responses and chat notifications. It
 * refreshes notification badges on the PlayerButtons and LobbyBottomButtons prefabs and opens or
 * updates popups. The notification handlers share the playButtons field that onSceneLoad fills, so
 * they depend on the scene having loaded first. The local-storage key "SeasonID" ties
 * checkSeasonEnd and OnSeasonEndResponse together across sessions.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using System;
using UnityEngine;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

public class LobbyController : BaseController
{
    [SerializeField]
    private Image academyLogo;
    [SerializeField]
    private Text academyName;

    /// <summary>
    /// Filled in onSceneLoad and used by the notification handlers for badge updates.
    /// handleSingleChatView skips all its badge work while this is still null.
    /// </summary>
    PlayerButtons playButtons;

    public static LobbyController Instance
    {
        // Casts the shared base-class instance, so reading this while another controller type is
        // active throws an InvalidCastException.
        get { return (LobbyController)instance; }
    }
    protected override void Awake()
    {
        base.Awake();
        // The logo stays hidden unless SetAcademyLogo finds a downloaded sprite.
        academyLogo.gameObject.SetActive(false);
        SetAcademyLogo();

        // The ID check runs first, so CurrentInstitution is only read when an institution ID above
        // zero is set.
        if (GlobalData.Instance.CurrentInstitutionID > 0 && GlobalData.Instance.CurrentInstitution.isDarkBG)
        {
            background.color = Color.black;
        }
    }
    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);

        // The play and bottom buttons go on layer2, and the menu, logo and close buttons on
        // layer1. The PlayerButtons singleton is kept for later badge updates.
        PrefabHandler.Instance.getNewPrefab<LobbyBottomButtons>(layer2.transform, true);
        playButtons = PrefabHandler.Instance.getSingleTonPrefabs<PlayerButtons>(layer2.transform, true);

        PrefabHandler.Instance.getNewPrefab<MenuBar>(layer1.transform, true);
        PrefabHandler.Instance.getNewPrefab<LogoAndName>(layer1.transform, true);

        PrefabHandler.Instance.getNewPrefab<CloseButtons>(layer1.transform, true);

        // Only the first matching key in this chain opens a popup. For example, load data holding
        // both "OpenCreateWar" and "OpenWarZone" opens only the create-war popup. Each value is
        // cast directly, so a key must carry a WarsListType, PuzzleListType or long as used below,
        // or the cast throws.
        if (loadData.ContainsKey("OpenCreateWar"))
        {
            ShowCreateWarPopup(null, null);
        }
        else if (loadData.ContainsKey("OpenWarZone"))
        {
            ShowWarZonePopup((MessageDataConstants.WarsListType)loadData["OpenWarZone"]);
        }
        else if (loadData.ContainsKey("PuzzlePopup")) 
        {
            ShowPuzzlePopup((PuzzleListType)loadData["PuzzlePopup"], null, 1);
        }
        else if (loadData.ContainsKey("CourseListPopup"))
        {
            // For the course list, the folder structure is requested before the question list for
            // the course ID passed in the load data.
            RequestMyDBStructure(MessageDataConstants.DBFileType.Folder);
            SendCourseQuestionListRequest((long)loadData["CourseListPopup"]);
        }
        else if (loadData.ContainsKey("CoachingListPopup"))
        {
            RequestMyOnlineCoachingList();
        }

        PopupLayer.Instance.HideBusyCursor(0);
        
        checkLiveGameRequests();
        checkSeasonEnd();
        checkProfileData();

        LocalStorageUtils.clearData("currentBoardID");

        TrackingUtility.Instance.LogEvent("LoginSuccess", "LoginView", "", "" + PlayerInfo.Instance.playerId, "");

        // Pending puzzle requests and war requests each open their request list, whatever popup
        // the load data opened above.
        if (GameData.Instance.GetPuzzleRequestCount() > 0)
        {
            ShowPuzzlePopup(PuzzleListType.PuzzleRequests, null, 1);
        }
        if (SQLConnection.Instance.GetGameRequestCount() > 0)
        {
            ShowWarZonePopup(WarsListType.WarRequests);
        }

        // Only students send a HasUnsolvedQuestionsRequest, and only when no CourseListPopup has
        // been created yet.
        if (PlayerInfo.Instance.userType == (int)MessageDataConstants.UserType.Student 
            && !PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup>())
        {
            MessageHandler.Instance.SendMessage(new HasUnsolvedQuestionsRequest(), false);
        }
    }

    /// <summary>
    /// Does nothing until CommonSprites reports the logo downloaded, so the image stays as Awake
    /// left it. Once downloaded, SetNativeSize sizes the image to the sprite's own pixel size.
    /// </summary>
    public void SetAcademyLogo()
    {
        if (CommonSprites.Instance.LogoDownloaded)
        {
            academyLogo.gameObject.SetActive(true);
            academyLogo.sprite = CommonSprites.Instance.AcademyLogo;
            academyLogo.SetNativeSize();
        }
    }
    void checkLiveGameRequests()
    {
        List<BaseGameLink> eventList = SQLConnection.Instance.GetGameRequests();
        // Walks the stored game requests from last to first. It skips Challenge sub-variations,
        // links at or past Completed, and games the player is not part of. The first request that
        // passes opens the opponents search popup, and break stops the loop, so at most one popup
        // opens.
        for (int i = eventList.Count - 1; i >= 0; i--)
        {
            BaseGameLink baseGameLink = eventList[i];
            if(baseGameLink.gameTemplate.gameSubVariation != (int)GameSubVariation.Challenge)
            {
                if (baseGameLink.linkStatus < (int)GameLinkStatus.Completed
                    && Utilities.AmIPartOfTheGame(baseGameLink))
                {
                    // The isHost-style flag is true when the first team-A player is this player,
                    // so teamAPlayers must hold at least one entry.
                    showOpponentsSearchPopup(baseGameLink.gameTemplate.gameType,
                        baseGameLink.gameLinkId,
                        baseGameLink.selectedGroupList,
                        baseGameLink.institutionId,
                        baseGameLink.teamAPlayers,
                        baseGameLink.teamBPlayers,
                        baseGameLink.teamAPlayers[0].playerId == PlayerInfo.Instance.playerId,
                        baseGameLink.gameTemplate.gameSubVariation,
                        baseGameLink.gameTemplate.duration);
                    break;
                }
            }
        }
    }

    void checkSeasonEnd()
    {
        // Compares the stored season with the current one. With stored 4 and current 5, a
        // SeasonEndRequest for season 4 is sent and the stored value stays 4 until
        // OnSeasonEndResponse writes 5. With a stored value of 0 or less, or one equal to the
        // current season, the current ID is simply stored.
        long previousSeasonId = LocalStorageUtils.getLongValue("SeasonID");

        if (previousSeasonId > 0 && previousSeasonId != GlobalData.Instance.CurrentSeason.seasonId)
        {
            SeasonEndRequest seasonEndRequest = new SeasonEndRequest();
            seasonEndRequest.seasonId = previousSeasonId;
            MessageHandler.Instance.SendMessage(seasonEndRequest);
        }
        else
        {
            LocalStorageUtils.storeLocally("SeasonID", GlobalData.Instance.CurrentSeason.seasonId);
        }
    }

    void checkProfileData()
    {
        // Profile info is requested only when GlobalData says the player data has not been updated
        // yet.
        if (!GlobalData.Instance.UpdatedPlayerData)
        {
            requestProfileInfo();
        }
    }

    public void OnChatButtonClicked()
    {
        // Chat opens whenever an institution is selected. Only when the ID is 0 or less is the
        // profile list queried, and it must be non-empty. Otherwise a "No Friends" popup shows.
        if (GlobalData.Instance.CurrentInstitutionID > 0
            || SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true).Count > 0)
        {
            BaseController.Instance.OpenChatWindow();
        }
        else
        {
            InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            informationPopup.SetMessage("No Friends", "You do not have any friends to chat with. Please make some friends by playing games and chat.", "Okay");
            informationPopup.showPopup();
        }
    }
    /// <summary>
    /// Shows the leaderboard for the ended season. It then stores the current season ID so
    /// checkSeasonEnd will not send the request again, and clears "LeaderboardReceivedTime".
    /// </summary>
    public void OnSeasonEndResponse(SeasonEndResponse endResponse)
    {
        LeaderboardPopup leaderboardPopup = PrefabHandler.Instance.getSingleTonPrefabs<LeaderboardPopup>(PopupLayer.Instance.Layer2, true);
        leaderboardPopup.showPopup();
        leaderboardPopup.SetSeasonEndResponse(endResponse);
        LocalStorageUtils.storeLocally("SeasonID", GlobalData.Instance.CurrentSeason.seasonId);
        LocalStorageUtils.clearData("LeaderboardReceivedTime");
    }
    public void OnPuzzleStart(SolvePuzzleResponse puzzleStart)
    {
        GoToGameTable("PuzzleStart", puzzleStart);
    }
    // When a puzzle is completed and when a puzzle request is received, update the request notifications
    public override void ReceivedPuzzleList(PuzzleListResponse puzzleList)
    {
        base.ReceivedPuzzleList(puzzleList);
        // Update Puzzle Notification
        playButtons.UpdatePuzzleNotif();
        LobbyBottomButtons.Instance.UpdatePuzzleNotif();
        // After the badges refresh, any remaining puzzle request opens the request list again.
        // This happens on every list update while requests remain.
        if (GameData.Instance.GetPuzzleRequestCount() > 0)
        {
            ShowPuzzlePopup(PuzzleListType.PuzzleRequests, null, 1);
        }
    }
    public override void OnPuzzleLink(PuzzleLink puzzleLink)
    {
        base.OnPuzzleLink(puzzleLink);
        // Update Puzzle Notification
        playButtons.UpdatePuzzleNotif();
        LobbyBottomButtons.Instance.UpdatePuzzleNotif();
        // Same follow-up as in ReceivedPuzzleList: any pending puzzle request reopens the request
        // list.
        if (GameData.Instance.GetPuzzleRequestCount() > 0)
        {
            ShowPuzzlePopup(PuzzleListType.PuzzleRequests, null, 1);
        }
    }
    protected override void handleSingleChatView(SingleChat singleChat)
    {
        base.handleSingleChatView(singleChat);

        // A null chat maps to institution 0, which passes the filter below. Chats from any other
        // institution get only the base handling.
        int instId = singleChat != null ? SQLConnection.Instance.GetInstitutionId(singleChat.groupId) : 0;
        // when receiving a notification for war request, if WarZone popup is open..show war-request popup
        // This notification can be anytime between, War-request popup is open/close, chat is open/close.
        if (instId == GlobalData.Instance.CurrentInstitutionID || instId == 0)
        {
            if (playButtons != null)
            {
                if (singleChat != null)
                {
                    // Ordinary chats refresh only the chat badge. Game-link chats refresh the
                    // war-zone badge, the open war-zone popup's request icon, and open the request
                    // list when requests remain. A null chat (else branch) refreshes both badges.
                    if (singleChat.chatType != ChatType.GameLink)
                    {
                        LobbyBottomButtons.Instance.UpdateChatNotif();
                    }
                    else
                    {
                        // update the warzone-notif
                        playButtons.UpdateWarZoneNotif();
                        // If WarzonePopup is open, update request icons.
                        if (warZonePopup != null && warZonePopup.IsOpen)
                        {
                            warZonePopup.UpdateWarRequestNotifIcon();
                        }
                        if (SQLConnection.Instance.GetGameRequestCount() > 0)
                        {
                            ShowWarZonePopup(WarsListType.WarRequests);
                        }
                    }
                }
                else
                {
                    playButtons.UpdateWarZoneNotif();
                    LobbyBottomButtons.Instance.UpdateChatNotif();
                    if (SQLConnection.Instance.GetGameRequestCount() > 0)
                    {
                        ShowWarZonePopup(WarsListType.WarRequests);
                    }
                    // If WarzonePopup is open, update request icons.
                    if (warZonePopup != null && warZonePopup.IsOpen)
                    {
                        warZonePopup.UpdateWarRequestNotifIcon();
                    }
                }
            }
        }
    }

    public void RequestForMembersListWindow()
    {
        PlayerListRequest playerListRequest = new PlayerListRequest();
        // Asks for the members of the selected institution; OnPlayerList shows the reply.
        playerListRequest.institutionId = GlobalData.Instance.CurrentInstitutionID;
        MessageHandler.Instance.SendMessage(playerListRequest);
    }
    public void OnPlayerList(PlayerListResponse listResponse)
    {
        UserListPopup userListPopup = PrefabHandler.Instance.getSingleTonPrefabs<UserListPopup>(PopupLayer.Instance.Layer2, true);
        userListPopup.SetData(listResponse);
        // The list opens with the Student tab preselected.
        userListPopup.PreselectTheTab(MessageDataConstants.UserType.Student);
        userListPopup.showPopup();
    }
    public void ShowMyAcademyListPopup()
    {
        MyAcademyListPopup myAcademyListPopup = PrefabHandler.Instance.getSingleTonPrefabs<MyAcademyListPopup>(PopupLayer.Instance.Layer2, true);
        myAcademyListPopup.showPopup();
    }
    /// <summary>
    /// Acts only when a FetchUserDetailsPopup has been created. It checks whether the fetched
    /// profile's institutions include the current one. A member gets an error popup. Otherwise, if
    /// the details popup is open, the profile opens in add mode. The details popup is hidden in
    /// every case.
    /// </summary>
    public void OnFetchUserResponse(FetchUserResponse fetchUser)
    {
        if(PrefabHandler.Instance.HasInstantiatedPrefab<FetchUserDetailsPopup>())
        {
            FetchUserDetailsPopup fetchUserDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<FetchUserDetailsPopup>();

            bool alreadyMember = false;
            if (fetchUser.playerProfile != null)
            {
                var institutions = fetchUser.playerProfile.institutions;

                if (institutions != null)
                {
                    for (int i = 0; i < institutions.Count; i++)
                    {
                        if (institutions[i] == GlobalData.Instance.CurrentInstitutionID)
                        {
                            alreadyMember = true;
                            break;
                        }
                    }
                }
            }
            if (alreadyMember)
            {
                // "<0>" becomes the login ID typed in the details popup, and "<1>" becomes the
                // current institution's name.
                string message = "User '<0>' is already a member of '<1>'";
                message = message.Replace("<0>", fetchUserDetailsPopup.LoginID);
                message = message.Replace("<1>", GlobalData.Instance.CurrentInstitution.institutionName);

                InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                informationPopup.SetMessage("Error", message);
                informationPopup.showPopup();
            }
            else if(fetchUserDetailsPopup.IsOpen)
            {
                // When the server returns no profile, an empty one is built so the profile popup
                // can still open in add mode.
                if(fetchUser.playerProfile == null)
                {
                    fetchUser.playerProfile = new SinglePlayerProfile();
                    fetchUser.playerProfile.profile = new MyProfile();
                }
                if (fetchUser.playerProfile.profile.playerId <= 0)
                {
                    string loginId = fetchUserDetailsPopup.LoginID;
                    if (loginId.Contains("@"))
                    {
                        fetchUser.playerProfile.profile.email = loginId;
                    }
                    else
                    {
                        fetchUser.playerProfile.profile.mobile1 = loginId;
                    }
                }
                PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>(PopupLayer.Instance.Layer2, true);
                playerProfilePopup.SetData(fetchUser.playerProfile, PlayerProfilePopup.ProfilePopupType.ProfileToAdd);
                playerProfilePopup.showPopup();
            }
            fetchUserDetailsPopup.hidePopup();
        }
    }
    public void ShowEditProgressItemsPopup()
    {
    }

    /// <summary>
    /// Closes an open profile popup, then reads response.playerProfile.profile without a null
    /// check, so the response must carry a profile.
    /// </summary>
    public void OnCreateUserResponse(CreateUserResponse response)
    {
        if(PrefabHandler.Instance.IsOpen<PlayerProfilePopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>().hidePopup();
        }
        MyProfile myProfile = response.playerProfile.profile;
        UserListPopup userListPopup = PrefabHandler.Instance.getSingleTonPrefabs<UserListPopup>();
        // Only an open user list gets the new entry, built from the returned profile and its
        // package name when a store package exists.
        if (userListPopup.IsOpen)
        {
            BasicPlayerProfile basicPlayerProfile = new BasicPlayerProfile();

            basicPlayerProfile.playerId = myProfile.playerId;
            basicPlayerProfile.userType = response.playerProfile.userType;
            basicPlayerProfile.email = myProfile.email;
            basicPlayerProfile.mobile1 = myProfile.mobile1;
            basicPlayerProfile.mobile2 = myProfile.mobile2;
            basicPlayerProfile.name = myProfile.name;

            if (response.playerProfile.storePackage != null)
            {
                basicPlayerProfile.packageName = response.playerProfile.storePackage.packageName;
            }

            userListPopup.UpdateUserInfo(basicPlayerProfile);

        }
        // The success message always shows, whether or not the user list was open.
        string confirmMessage = "User '<0>' has been added successfully to '<1>'.";
        confirmMessage = confirmMessage.Replace("<0>", myProfile.name);
        confirmMessage = confirmMessage.Replace("<1>", GlobalData.Instance.CurrentInstitution.institutionName);

        InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
        informationPopup.SetMessage("Success", confirmMessage);
        informationPopup.showPopup();
    }
    public void OnDeleteUserResponse(DeleteUserResponse deleteUser)
    {
        // Only a successful delete with the profile popup open has any effect. It removes that
        // popup's player from an open user list and then closes the profile popup.
        if(deleteUser.success)
        {
            PlayerProfilePopup playerProfilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup>();
            if (playerProfilePopup.IsOpen)
            {
                UserListPopup userListPopup = PrefabHandler.Instance.getSingleTonPrefabs<UserListPopup>();
                if(userListPopup.IsOpen)
                {
                    userListPopup.DeleteUser(playerProfilePopup.PlayerID, playerProfilePopup.UserType);
                }
                playerProfilePopup.hidePopup();
            }
        }
    }
    public void OnAllInstitutionResponse(AllInstitutionResponse allInstitution)
    {
        // The message is stored globally before anything else, so it is kept even when no
        // selection popup is open.
        GlobalData.Instance.StoreSocketMessage(allInstitution);
        // Forwarded only to an OpponentsSelectionPopup that exists and is open. The busy cursor is
        // hidden in every case.
        if (PrefabHandler.Instance.HasInstantiatedPrefab<OpponentsSelectionPopup>())
        {
            OpponentsSelectionPopup opponentsSelectionPopup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsSelectionPopup>();
            if (opponentsSelectionPopup != null)
            {
                if (opponentsSelectionPopup.IsOpen)
                {
                    opponentsSelectionPopup.OnAllInstitutionResponse(allInstitution);
                }
            }
        }
        PopupLayer.Instance.HideBusyCursor();
    }

    public void RequestRateUs()
    {
        MyRatingRequest request = new MyRatingRequest();
        MessageHandler.Instance.SendMessage(request);
    }
    public void OnRateUsResponse(MyRatingResponse response)
    {
        // The popup is shown before its data is set from the response.
        RatingPopup ratingPopup = PrefabHandler.Instance.getSingleTonPrefabs<RatingPopup>(PopupLayer.Instance.Layer2, true);
        ratingPopup.showPopup();
        ratingPopup.SetData(response);
    }

    protected override void updateCourseNotifButton()
    {
        // The course badge update from the base class is routed to the play buttons.
        playButtons.UpdateCourseNotif();
    }
}
