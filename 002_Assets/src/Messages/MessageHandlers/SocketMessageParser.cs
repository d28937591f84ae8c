/*
 * Queues raw JSON socket payloads as they arrive and, once per frame in LateUpdate, takes the
 * oldest one, reads its messageId and passes a typed message to the matching controller. Dispatch
 * runs in layers: parseSocketMessage handles a few ids in every state. Other ids go to
 * parseLoginMessage while a login is running, and otherwise to parseCommonMessage, whose default
 * falls through to a handler chosen by the current scene index. OnSocketConnect must run to
 * register messageReceiver before any payload reaches the queue. In the game scene every accepted
 * message restarts a 30-second timer; when it elapses, the timer keeps repeating while the socket
 * is connected and otherwise reports the connection lost if a game board is open. Deserialization
 * into message classes goes through the static GetMessage helper.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using CommonLib;
using Newtonsoft.Json;
using Messages;
using System.Collections.Generic;
using System;

namespace Messages {
public class SocketMessageParser : MonoBehaviour {
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so Instance returns null before Start has run and
    /// after the component is destroyed.
    /// </summary>
    private static SocketMessageParser instance;

    /// <summary>
    /// First-in, first-out backlog of payloads. messageReceiver appends at the end and LateUpdate
    /// removes from index 0, so messages are parsed in arrival order.
    /// </summary>
    List<string> messageList = new List<string> ();
    /// <summary>
    /// Game-scene watchdog. parseGameSceneMessage restarts it on every accepted message, and its
    /// Elapsed handler decides whether to report a lost connection.
    /// </summary>
    private System.Timers.Timer responseTimer;
    /// <summary>
    /// While true, LateUpdate leaves the backlog untouched, so queued payloads wait until the flag
    /// is cleared through the write-only SceneChangeUnderProcess property.
    /// </summary>
    private bool sceneChangeUnderProcess;
    /// <summary>
    /// Class name captured in Start and used as the prefix of every showLog line.
    /// </summary>
    private string CLASSNAME;

    private SocketMessageParser () {
    }

    private void Awake () {
        // Keeps this object, and with it the backlog and timer, alive across scene loads, so
        // payloads queued before a scene switch are still parsed after it.
        DontDestroyOnLoad (gameObject);

        responseTimer = new System.Timers.Timer ();
        // The interval is in milliseconds: 30000 means 30 seconds without an accepted game message
        // before the Elapsed check runs.
        responseTimer.Interval = 30000;
        responseTimer.Elapsed += (System.Object sender, System.Timers.ElapsedEventArgs e) => {
            // Stopping first and restarting only when connected makes the check repeat every 30
            // seconds while the socket is up. It ends after the first elapse that finds the socket
            // down.
            responseTimer.Stop ();

            if (SocketConnection.Instance.IsConnected) {
                responseTimer.Start ();
            } else {
                // The lost connection is reported only when the current controller is the game
                // table with a positive BoardID; in any other state the timer simply stays
                // stopped.
                if (BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0) {
                    SocketConnection.Instance.ConnectionLost ();
                }
            }
        };
        // The timer stays idle until parseGameSceneMessage starts it for the first accepted game
        // message.
        responseTimer.Stop ();
    }

    // Use this for initialization
    void Start () {
        // Assigned in Start rather than Awake, so other components that read Instance in their own
        // Awake see null.
        instance = this;

        CLASSNAME = GetType ().Name;
    }

    public static SocketMessageParser Instance {
        get {
            return instance;
        }
    }

    private void OnDestroy () {
        instance = null;
    }

    /// <summary>
    /// Registers messageReceiver as the socket's payload callback; payloads are only queued here
    /// after this has been called.
    /// </summary>
    public void OnSocketConnect () {
        SocketConnection.Instance.setMessageReceiver (messageReceiver);
    }

    public void OnSocketDisconnect () {
        // Halts the watchdog, so no Elapsed check runs while the socket is down.
        responseTimer.Stop ();
    }

    public void messageReceiver (string payload) {
        // Only appends; parsing is deferred to LateUpdate at one payload per frame. Three payloads
        // received in one frame are therefore handled over the next three frames.
        messageList.Add (payload);
    }

    public bool SceneChangeUnderProcess {
        set { this.sceneChangeUnderProcess = value; }
    }

    void LateUpdate () {
        // Handles at most one payload per frame, and none while a scene change is flagged.
        if (!sceneChangeUnderProcess && messageList.Count > 0) {
            string payload = messageList [0];
            // The payload is removed before it is parsed, so one that throws is dropped rather
            // than retried on the next frame.
            messageList.RemoveAt (0);
            parseSocketMessage (payload);
        }
    }

    public void OnPause () {
    }

    public void OnResume () {
    }

    void parseSocketMessage (string payload) {
        // The payload is parsed here only to read messageId, and GetMessage deserializes it again
        // into its typed class. Malformed JSON makes JObject.Parse throw.
        JObject o = JObject.Parse (payload);
        // The id token is turned into a string before int.Parse, so a payload without messageId
        // yields an empty string and int.Parse throws a FormatException.
        int messageId = int.Parse (o ["messageId"] + "");

        // Id 1000001 is kept out of the log and also matches an empty case below.
        if (messageId != 1000001)
            showLog (messageId + " : " + payload);

        // These ids are handled the same way whatever the login state or current scene; every
        // other id goes to the default branch.
        switch (messageId) {
            case 1100012: {
                    ABFeatures message = GetMessage<ABFeatures> (payload);
                    // The raw ABFeatures payload is cached under a key suffixed with the current
                    // player id, so each player keeps a separate copy.
                    LocalStorageUtils.storeLocally ("ABFeatures" + PlayerInfo.Instance.playerId, payload);
                    GlobalData.Instance.StoreSocketMessage (message);

                    // Requests the game-type list only when the locally stored version is lower
                    // than the announced one. For example, stored 3 and announced 4 sends the
                    // request, while stored 4 does not. The 1100014 case below stores the new
                    // version.
                    if (LocalStorageUtils.getIntValue ("availableGameTypeVersion") < message.availableGameTypeVersion) {
                        MessageHandler.Instance.SendMessage (new AvailableGameTypesRequest (), true);
                    }

                    // The threshold is imageRefreshDays converted to milliseconds at 86400000 per
                    // day, so a value of 7 gives 604800000. Once GetTimeDifference for
                    // ImageCacheStartTime exceeds it, the start time is reset and the five image
                    // cache lists below are cleared.
                    if (Utilities.GetTimeDifference ("ImageCacheStartTime") > 86400000L * message.imageRefreshDays) {
                        // The new start time is stored as DateTime.Now.Ticks, in 100-nanosecond
                        // units.
                        LocalStorageUtils.storeLocally ("ImageCacheStartTime", System.DateTime.Now.Ticks);
                        LocalStorageUtils.clearData ("AcademyLogoCacheList");
                        LocalStorageUtils.clearData ("GroupPicCacheList");
                        LocalStorageUtils.clearData ("ProfilePicCacheList");
                        // Organiser caches are kept per image kind, so the Logo and Signature
                        // lists are cleared under separate keys.
                        LocalStorageUtils.clearData ("OrganiserCacheList" + ImageHandler.OrganiserImage.Logo);
                        LocalStorageUtils.clearData ("OrganiserCacheList" + ImageHandler.OrganiserImage.Signature);
                    }
                    break;
                }

            case 1100018: {
                    UserPreferences message = GetMessage<UserPreferences> (payload);
                    // Only the notification flag is persisted; nothing else reacts to this message
                    // here.
                    LocalStorageUtils.storeLocally ("notification on/off", message.notification);
                    break;
                }

            case 1100009: {
                    // The update-password reply goes to whichever controller is current, in every
                    // scene and login state.
                    BaseController.Instance.OnUpdatePasswordResponse (GetMessage<UpdatePasswordResponse> (payload));
                    break;
                }

            case 1000004: {
                    // A multiple-login message reaches LoginHandler even when no login is running,
                    // because this case sits before the login check.
                    LoginHandler.Instance.LogoutUser (GetMessage<MultipleLogin> (payload));
                    break;
                }

            case 1100014: {
                    AvailableGameTypesResponse message = GetMessage<AvailableGameTypesResponse> (payload);
                    // The stored currentVersion is what the 1100012 case compares against on later
                    // messages. The raw payload is kept as the cached game-type data.
                    LocalStorageUtils.storeLocally ("availableGameTypeVersion", message.currentVersion);
                    LocalStorageUtils.storeLocally ("availableGameTypeData", payload);
                    break;
                }

            case 1500008: {
                    BaseController.Instance.OnAcceptGameResponse (GetMessage<AcceptGameResponse> (payload));
                    break;
                }

            case 1100023: {
                    // Replaces the season object held by GlobalData with the deserialized message.
                    GlobalData.Instance.CurrentSeason = GetMessage<SeasonDetails> (payload);
                    break;
                }

            case 1100066: {
                    OnlineUserList message = GetMessage<OnlineUserList> (payload);
                    // The full online user list is stored in GlobalData, and the 1100067 case
                    // below applies single status changes through GlobalData as well.
                    GlobalData.Instance.StoreSocketMessage (message);
                    break;
                }

            case 1100067: {
                    OnlineStatusChange message = GetMessage<OnlineStatusChange> (payload);
                    GlobalData.Instance.SetUserOnlineStatusChange (message);
                    break;
                }

            // Matched here so this id never reaches the login or common dispatch.
            case 1000001: {
                    break;
                }

            default: {
                    // While a login is running, ids not handled above go only to
                    // parseLoginMessage. Common and scene-specific handlers never see them until
                    // login ends.
                    if (LoginHandler.Instance.IsLoginRunning)
                        parseLoginMessage (payload, messageId);
                    else
                        parseCommonMessage (payload, messageId);

                    break;
                }
        }
    }

    /// <summary>
    /// Routes login-phase ids to LoginHandler; any other id arriving during login matches no case
    /// and is dropped.
    /// </summary>
    private void parseLoginMessage (string payload, int messageId) {
        LoginHandler loginHandler = LoginHandler.Instance;

        switch (messageId) {
            case 1100017: {
                    loginHandler.OnAppUpgrade (GetMessage<AppUpgrade> (payload));
                    break;
                }

            case 1100004: {
                    loginHandler.OnLoginResponse (GetMessage<LoginResponse> (payload));
                    break;
                }

            case 1100011: {
                    loginHandler.OnCurrentGameInfo (GetMessage<CurrentGameInfo> (payload));
                    break;
                }

            case 1000002: {
                    // No message object is built for this id; the handler is called without
                    // arguments.
                    loginHandler.OnValidateSession ();
                    break;
                }

            case 1100051: {
                    loginHandler.OnSocialRegistration (GetMessage<SocialRegistrationConfirm> (payload));
                    break;
                }
        }
    }

    private void parseCommonMessage (string payload, int messageId) {
        // Runs for every id that reaches this method, including ones that match no case and fall
        // through to scene-specific handling.
        PopupLayer.Instance.HideBusyCursor (0);
        // Read once and used by most cases; a few cases call other controllers' Instance directly.
        BaseController baseController = BaseController.Instance;

        switch (messageId) {
            case 900002:
                // This id is answered through LoginController rather than the base controller.
                LoginController.Instance.OnForgotPasswordResponse (GetMessage<ForgotPasswordResponse> (payload));
                break;

            case 1400001:
                baseController.GameStartMessage (GetMessage<GameStart> (payload));
                break;

            case 1500002:
                baseController.ReceivedMyWarsResponse (GetMessage<MyWarsResponse> (payload));
                break;

            case 1300005:
                baseController.ReceivedPuzzleList (GetMessage<PuzzleListResponse> (payload));
                break;

            case 1300003:
                baseController.OnPuzzleLink (GetMessage<PuzzleLink> (payload));
                break;

            case 1300013:
                baseController.OnPostPuzzleResponse (GetMessage<PostPuzzleResponse> (payload));
                break;

            case 1300011:
                baseController.OnPuzzleVariationSubmitResponse (GetMessage<PuzzleVariationSubmitResponse> (payload));
                break;

            case 1300017:
                baseController.OnDiscussPuzzleResponse (GetMessage<DiscussPuzzleResponse> (payload));
                break;

            case 1700029:
                baseController.OnDiscussCourseQuestionResponse (GetMessage<DiscussCourseQuestionResponse> (payload));
                break;

            case 1200004: {
                    baseController.OnChatGroupList (GetMessage<ChatGroupList> (payload));
                    break;
                }

            case 1200005: {
                    baseController.OnChatGroup (GetMessage<ChatGroup> (payload));
                    break;
                }

            case 1200003: {
                    // The extra boolean arguments to OnChatList and OnSingleChat are fixed at
                    // these call sites and passed unchanged.
                    baseController.OnChatList (GetMessage<ChatList> (payload), true);
                    break;
                }

            case 1200001: {
                    baseController.OnSingleChat (GetMessage<SingleChat> (payload), true, false, true, false);
                    break;
                }

            case 1100070: {
                    baseController.OnStateListResponse (GetMessage<StateListResponse> (payload));
                    break;
                }

            case 1100021: {
                    baseController.OnProfileInfoResponse (GetMessage<ProfileInfoResponse> (payload));
                    break;
                }

            case 1100026: {
                    baseController.OnUpdateProfileResponse (GetMessage<UpdateProfileResponse> (payload));
                    break;
                }

            case 1100040: {
                    baseController.OnSinglePlayerProfile (GetMessage<SinglePlayerProfile> (payload));
                    break;
                }

            case 1500006:
                baseController.OnNewGameCreationResponse (GetMessage<NewGameCreationResponse> (payload));
                break;

            case 1500013:
                baseController.OnWithdrawFromGameResponse (GetMessage<WithdrawGameJoinResponse> (payload));
                break;

            case 1500011:
                baseController.OnCancelNewGameResponse (GetMessage<CancelNewGameResponse> (payload));
                break;

            case 1100007:
                baseController.OnMyInstitutionsList (GetMessage<MyInstitutionsResponse> (payload));
                break;

            case 1500015: {
                    baseController.OnCompletedGameInfo (GetMessage<CompletedGameInfoResponse> (payload));
                    break;
                }

            case 1100032: {
                    baseController.OnLeaderboardResponse (GetMessage<LeaderboardResponse> (payload));
                    // Besides forwarding the response, the raw payload and its arrival time in
                    // ticks are cached under LeaderboardResponse and LeaderboardReceivedTime.
                    LocalStorageUtils.storeLocally ("LeaderboardResponse", payload);
                    LocalStorageUtils.storeLocally ("LeaderboardReceivedTime", System.DateTime.Now.Ticks);
                    break;
                }

            case 1600002: {
                    baseController.OnTournamentListResponse (GetMessage<TournamentListResponse> (payload));
                    break;
                }

            case 1600006: {
                    baseController.OnTournamentLobbyResponse (GetMessage<TournamentLobbyResponse> (payload));
                    break;
                }

            case 1600010: {
                    baseController.OnPairingListResponse (GetMessage<PairingListResponse> (payload));
                    break;
                }

            case 1600021: {
                    baseController.OnTournamentResultResponse (GetMessage<TournamentResultResponse> (payload));
                    break;
                }

            case 1500017: {
                    baseController.OnAllMyTmntGamesResponse (GetMessage<AllMyTmtGamesResponse> (payload));
                    break;
                }

            case 1500019: {
                    baseController.OnAllTmntRoundGamesResponse (GetMessage<AllTmtRoundGamesResponse> (payload));
                    break;
                }

            case 1600004: {
                    baseController.OnTournamentItem (GetMessage<TournamentItem> (payload));
                    break;
                }

            case 1600029:
                baseController.OnAllMyRoundsResponse (GetMessage<AllMyRoundsResponse> (payload));
                break;

            case 1100065:
                baseController.OnHomeworkStatisticsResponse (GetMessage<HomeworkStatisticsResponse> (payload));
                break;

            case 1100063:
                baseController.OnMyHomeworkDetailsResponse (GetMessage<MyHomeworkDetailsResponse> (payload));
                break;

            case 1100061:
                baseController.OnUpdateMyHomeworkDataResponse (GetMessage<UpdateMyHomeworkDataResponse> (payload));
                break;

            case 1400021:
                // No body is deserialized. The app switches to scene index 3, the same index
                // parseSceneSpecificMessage routes to the lobby handler.
                Scene0Controller.SwitchScene (3, null);
                break;

            case 1700003:
                baseController.OnMyDBStructureResponse (GetMessage<MyDBStructureResponse> (payload));
                break;

            case 1700005:
                baseController.OnAddNewNodeResponse (GetMessage<AddNewNodeResponse> (payload));
                break;

            case 1700015:
                baseController.OnUpdateCourseQuestionListResponse (GetMessage<UpdateCourseQuestionListResponse> (payload));
                break;

            case 1700017:
                baseController.OnAppendCourseQuestionResponse (GetMessage<AppendCourseQuestionResponse> (payload));
                break;

            case 1700013:
                baseController.OnCoachCourseQuestionListResponse (GetMessage<CoachCourseQuestionListResponse> (payload));
                break;

            case 1700046:
                baseController.OnAssignCourseQuestionResponse (GetMessage<AssignCourseQuestionResponse> (payload));
                break;

            case 1700048:
                baseController.OnUnassignCourseQuestionResponse (GetMessage<UnassignCourseQuestionResponse> (payload));
                break;

            case 1700021:
                baseController.OnUnlockCourseQuestionResponse (GetMessage<UnlockCourseQuestionResponse> (payload));
                break;

            case 1700023:
                baseController.OnStudentCourseQuestionListResponse (GetMessage<StudentCourseQuestionListResponse> (payload));
                break;

            case 1700007:
                baseController.OnUpdateNodeResponse (GetMessage<UpdateNodeResponse> (payload));
                break;

            case 1700009:
                baseController.OnDeleteNodeResponse (GetMessage<DeleteNodeResponse> (payload));
                break;

            case 1700026:
                baseController.OnSolveCourseQuestionResponse (GetMessage<SolveCourseQuestionResponse> (payload));
                break;

            case 1700033:
                baseController.OnSubmitCourseAnswerResponse (GetMessage<SubmitCourseAnswerResponse> (payload));
                break;

            case 1700036:
                baseController.OnCourseScoreCalculation (GetMessage<CourseScoreCalculation> (payload));
                break;

            case 1700053:
                baseController.OnFileDashboardResponse (GetMessage<FileDashboardResponse> (payload));
                break;

            case 1700055:
                baseController.OnFolderDashboardResponse (GetMessage<FolderDashboardResponse> (payload));
                break;

            case 1800005:
                baseController.OnCreateCoachinSessionResponse (GetMessage<CreateCoachingSessionResponse> (payload));
                break;

            case 1800003:
                baseController.OnMyOnlineCoachingResponse (GetMessage<MyOnlineCoachingResponse> (payload));
                break;

            case 1800007:
                baseController.OnUpdateCoachingResponse (GetMessage<UpdateCoachingResponse> (payload));
                break;

            case 1800009:
                baseController.OnDeleteCoachingResponse (GetMessage<DeleteCoachingResponse> (payload));
                break;

            case 1800013:
                baseController.OnStartOnlineCoaching (GetMessage<StartOnlineCoaching> (payload));
                break;

            case 1800059:
                baseController.OnCoachingReconnection (GetMessage<OnCoachingReconnection> (payload));
                break;

            default:
                // Ids the common handlers do not know are tried against the handler for the
                // current scene.
                parseSceneSpecificMessage (payload, messageId);
                break;
        }
    }

    private void parseSceneSpecificMessage (string payload, int messageId) {
        // The scene index selects the handler: 3 lobby, 4 chat, 5 game table, 6 tournament lobby.
        // With any other index the message is dropped.
        switch (GlobalData.Instance.CurrentSceneIndex) {
            case 3:
                parseLobbySceneMessage (payload, messageId);
                break;

            case 4:
                parseChatSceneMessage (payload, messageId);
                break;

            case 5:
                parseGameSceneMessage (payload, messageId);
                break;

            case 6:
                parseTournamentLobbySceneMessage (payload, messageId);
                break;
        }
    }

    private void parseLobbySceneMessage (string payload, int messageId) {
        // Ids not listed here are ignored in the lobby scene.
        LobbyController lobbyController = LobbyController.Instance;

        switch (messageId) {
            case 1100044: {
                    lobbyController.OnPlayerList (GetMessage<PlayerListResponse> (payload));
                    break;
                }

            case 1100042:
                lobbyController.OnFetchUserResponse (GetMessage<FetchUserResponse> (payload));
                break;

            case 1100046:
                lobbyController.OnCreateUserResponse (GetMessage<CreateUserResponse> (payload));
                break;

            case 1100048:
                lobbyController.OnDeleteUserResponse (GetMessage<DeleteUserResponse> (payload));
                break;

            case 1100050:
                lobbyController.OnAllInstitutionResponse (GetMessage<AllInstitutionResponse> (payload));
                break;

            case 1300009:
                lobbyController.OnPuzzleStart (GetMessage<SolvePuzzleResponse> (payload));
                break;

            case 1100072:
                lobbyController.OnRateUsResponse (GetMessage<MyRatingResponse> (payload));
                break;

            case 1100054:
                lobbyController.OnSeasonEndResponse (GetMessage<SeasonEndResponse> (payload));
                break;
        }
    }

    private void parseTournamentLobbySceneMessage (string payload, int messageId) {
        // Ids not listed are ignored; 1600019 is forwarded with a false flag fixed at this call
        // site.
        TournamentLobbyController tournamentLobbyController = TournamentLobbyController.Instance;

        switch (messageId) {
            case 1600013: {
                    tournamentLobbyController.OnTournamentLeaderboardResponse (GetMessage<TournamentLeaderboardResponse> (payload));
                    break;
                }

            case 1600014: {
                    tournamentLobbyController.OnTournamentPrizeInfoList (GetMessage<TournamentPrizeInfoList> (payload));
                    break;
                }

            case 1600018: {
                    tournamentLobbyController.OnAvailableTimeSlots (GetMessage<AvailableTimeSlotResponse> (payload));
                    break;
                }

            case 1600019: {
                    tournamentLobbyController.OnTimeSlotChangeRequest (GetMessage<TimeSlotChangeRequest> (payload), false);
                    break;
                }

            case 1600020: {
                    tournamentLobbyController.OnTimeSlotChangeResponse (GetMessage<TimeSlotChangeResponse> (payload));
                    break;
                }

            case 1600031: {
                    tournamentLobbyController.OnTournamentResultUpdate (GetMessage<TournamentResultUpdate> (payload));
                    break;
                }

            // These three ids are matched with no action, so they are consumed without effect in
            // this scene.
            case 1600015:
            case 1600016:
            case 1600017:
                break;
        }
    }

    private void parseChatSceneMessage (string payload, int messageId) { }

    private void parseGameSceneMessage (string payload, int messageId) {
        // The whole body sits in a try block, so a failure in any game message leads to the
        // recovery in the catch below instead of escaping LateUpdate.
        try {
            GameTableController gameTableController = GameTableController.Instance;

            // Every id except board setup 1400002 is first read as BaseGameMessage to check its
            // board, and a message for another board is dropped. For example, with BoardID 12, a
            // boardId of 15 is ignored, while 12 or a non-positive boardId such as 0 is processed.
            if (messageId != 1400002) {
                BaseGameMessage currentMessage = GetMessage<BaseGameMessage> (payload);
                if (currentMessage.boardId > 0 && currentMessage.boardId != gameTableController.BoardID)
                    return;
            }

            // Stop followed by Start restarts the 30-second countdown, so each accepted game
            // message, including 1400002, pushes the watchdog check back. Messages dropped by the
            // board check above do not.
            responseTimer.Stop ();
            responseTimer.Start ();

            switch (messageId) {
                case 1400002: {
                        gameTableController.OnBoardSetup (GetMessage<BoardSetup> (payload));
                        break;
                    }

                case 1400024: {
                        gameTableController.OnTournamentGameInfo (GetMessage<TournamentGameInfo> (payload));
                        break;
                    }

                case 1400003: {
                        gameTableController.OnPlayerList (GetMessage<PlayerList> (payload));
                        break;
                    }

                case 1400005: {
                        gameTableController.OnCurrentBoardState (GetMessage<CurrentBoardState> (payload));
                        break;
                    }

                case 1400007: {
                        gameTableController.OnMakeMoveResponse (GetMessage<MakeMoveResponse> (payload));
                        break;
                    }

                case 1400025: {
                        gameTableController.OnTimeSync (GetMessage<TimeSync> (payload));
                        break;
                    }

                case 1400013: {
                        gameTableController.OnGameChatList (GetMessage<GameChatList> (payload));
                        break;
                    }

                case 1400014: {
                        gameTableController.OnGameChat (GetMessage<GameChat> (payload));
                        break;
                    }

                case 1400008: {
                        gameTableController.OnGameEndRequest (GetMessage<GameEndRequest> (payload));
                        break;
                    }

                case 1400009: {
                        gameTableController.OnGameEndResponse (GetMessage<GameEndResponse> (payload));
                        break;
                    }

                case 1400017: {
                        gameTableController.OnGameEnd (GetMessage<GameEnd> (payload));
                        break;
                    }

                case 1400020: {
                        gameTableController.OnLobbyResponse (GetMessage<LobbyResponse> (payload));
                        break;
                    }

                case 1300020: {
                        gameTableController.OnPuzzleChatList (GetMessage<PuzzleChatList> (payload));
                        break;
                    }

                case 1300019: {
                        gameTableController.OnPuzzleChat (GetMessage<PuzzleChat> (payload));
                        break;
                    }

                case 1300018: {
                        gameTableController.OnPuzzleParticipants (GetMessage<PuzzleParticipants> (payload));
                        break;
                    }

                case 1300027: {
                        gameTableController.OnNewPuzzleSubmission (GetMessage<NewPuzzleSubmission> (payload));
                        break;
                    }

                case 1300025: {
                        gameTableController.OnPuzzleDiscussionEnd (GetMessage<EndDiscussionResponse> (payload));
                        break;
                    }

                case 1300028: {
                        gameTableController.OnValidatePuzzleMoveResponse (GetMessage<ValidatePuzzleMoveResponse> (payload));
                        break;
                    }

                case 1400016: {
                        gameTableController.OnChatVoteResponse (GetMessage<ChatVoteResponse> (payload));
                        break;
                    }

                case 1700039:
                    gameTableController.OnCourseChatList (GetMessage<CourseChatList> (payload));
                    break;

                case 1700038:
                    gameTableController.OnCourseChat (GetMessage<CourseChat> (payload));
                    break;

                case 1700042:
                    gameTableController.OnTryingCourseAnswerResponse (GetMessage<TryingCourseAnswerResponse> (payload));
                    break;

                case 1700019:
                    gameTableController.OnEditCourseQuestionResponse (GetMessage<EditCourseQuestionResponse> (payload));
                    break;

                case 1800053:
                    gameTableController.OnTakeControl (GetMessage<TakeControl> (payload));
                    break;

                case 1800054:
                    gameTableController.OnGoLive (GetMessage<GoLive> (payload));
                    break;

                case 1800055:
                    gameTableController.OnCoachingTopicChange (GetMessage<CoachingTopicChange> (payload));
                    break;

                case 1800022:
                    gameTableController.OnDrawArrow (GetMessage<DrawArrow> (payload));
                    break;

                case 1800023:
                    gameTableController.OnDeleteArrow (GetMessage<DeleteArrow> (payload));
                    break;

                case 1800025:
                    gameTableController.OnSelectedSquares (GetMessage<CoachingSelectedSquares> (payload));
                    break;

                case 1800024:
                    gameTableController.OnFlipBoard (GetMessage<FlipBoard> (payload));
                    break;

                case 1800014:
                    gameTableController.OnSetupFen (GetMessage<SetupFen> (payload));
                    break;

                case 1800056:
                    gameTableController.OnCoachMute (GetMessage<CoachMute> (payload));
                    break;

                case 1800057:
                    gameTableController.OnCoachVideoOff (GetMessage<CoachVideoOff> (payload));
                    break;

                case 1800027:
                    gameTableController.OnSwitchOffAllVideos (GetMessage<SwitchOffAllStudentsVideo> (payload));
                    break;

                case 1800026:
                    gameTableController.OnMuteAllUsers (GetMessage<MuteAllUsers> (payload));
                    break;

                case 1800028:
                    gameTableController.OnUnmuteUser (GetMessage<UnmuteUser> (payload));
                    break;

                case 1800029:
                    // OnRaiseHand receives a fixed true flag from this call site.
                    gameTableController.OnRaiseHand (GetMessage<RaiseHand> (payload), true);
                    break;

                case 1800015:
                    gameTableController.OnMakeCoachMove (GetMessage<MakeCoachMove> (payload));
                    break;

                case 1800017:
                    gameTableController.OnSelectAMove (GetMessage<SelectAMove> (payload));
                    break;

                case 1800018:
                    gameTableController.OnMoveNAG (GetMessage<MoveNAG> (payload));
                    break;

                case 1800019:
                    gameTableController.OnMoveAnnotation (GetMessage<MoveAnnotation> (payload));
                    break;

                case 1800016:
                    gameTableController.OnDeleteCoachMove (GetMessage<DeleteCoachMove> (payload));
                    break;

                case 1800048:
                    gameTableController.OnOnlineCoachingChat (GetMessage<OnlineCoachingChat> (payload));
                    break;

                case 1800058:
                    gameTableController.OnPresentBoardState (GetMessage<PresentBoardState> (payload));
                    break;

                case 1800021:
                    gameTableController.OnStudentPgnSoFar (GetMessage<StudentPgnSoFar> (payload));
                    break;

                case 1800049:
                    gameTableController.OnCoachingSessionEnd (GetMessage<EndCoachingSession> (payload));
                    break;
            }
        } catch (Exception e) {
            // Any exception from the board check, deserialization or a game handler lands here;
            // the error is logged, and recovery depends on the current state.
            Debug.LogError (e.Message + " : " + e.StackTrace);

            // At a game table with a positive BoardID, a player join is sent for that board;
            // otherwise the whole connection is dropped and reopened.
            if (BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0) {
                BaseController.Instance.SendPlayerJoin (GameTableController.Instance.BoardID);
            } else {
                MessageHandler.Instance.DisconnectAndReconnect ();
            }
        }
    }

    /// <summary>
    /// Deserializes the whole payload with Newtonsoft.Json default settings, which skip JSON
    /// properties the target class lacks. It is public and static so code without an instance can
    /// use it; T must derive from BaseMessage.
    /// </summary>
    public static T GetMessage<T> (string message) where T : BaseMessage {
        return JsonConvert.DeserializeObject<T> (message);
    }

    private void showLog (string message) {
        // Before Start has run, CLASSNAME is null and the prefix comes out empty.
        Debug.Log (CLASSNAME + " : " + message);
    }
}
}
