/*
 * Runs the game-table scene. On scene load it picks one view handler from the load data: a live
 * game, puzzle create, solve or discuss, a course question or discussion, or online coaching. It
 * gives that handler the layers and banner rects, then passes most board, chat, player and socket
 * messages on to it. It also holds state shared across modes, such as board and team ids,
 * spectator and one-on-one flags, participants, the current puzzle or course question, and the
 * online-coaching session. Draw, resign, availability, FEN upload and session-end popups and
 * messages are built here. onSceneLoad must run before any member that forwards to the handler,
 * and OnDestroy removes the stored BoardSetup and PlayerList that OnPlayerList depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using CommonUtils = CommonLib.CommonUtils;
using Messages;
using MessageDataConstants = Messages.MessageDataConstants;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reached through the static Instance. Most public members are thin pass-throughs to
/// gameViewHandler, so the behaviour for each table mode lives in the handler chosen in
/// onSceneLoad.
/// </summary>
public class GameTableController : BaseController
{
    /// <summary>
    /// Background for tables with one player per side. It is passed with teamGameBG to the handler
    /// when the background is created and again when the game ends, and SetSingleFullScreenBG
    /// forces it on.
    /// </summary>
    [SerializeField]
    private GameObject oneVsOneBG;

    [SerializeField]
    private GameObject teamGameBG;

    /// <summary>
    /// Top banner. Awake sizes and places it for the current orientation, and the handler receives
    /// it as TopBG.
    /// </summary>
    [SerializeField]
    private RectTransform topBG;

    [SerializeField]
    private RectTransform bottomBG;
    
    [SerializeField]
    private GameObject backButton;

    /// <summary>
    /// Created anew on each onSceneLoad and null before the first one, so any forwarding member
    /// called earlier throws a NullReferenceException.
    /// </summary>
    private BaseGameViewHandler gameViewHandler;

    /// <summary>
    /// Casts the base controller's shared instance. The cast throws InvalidCastException if the
    /// active controller is a different BaseController subclass, so use it only while this scene is
    /// loaded.
    /// </summary>
    public static GameTableController Instance
    {
        get { return (GameTableController)BaseController.instance; }
    }

    //Multiplayer Online Game ID
    public long MyTeamID { get; private set; } = -1;

    /// <summary>
    /// Set from GameStart in onSceneLoad and otherwise stays -1. It goes into draw, resign, vote
    /// and end-response messages, and it keys the last-read chat id in local storage.
    /// </summary>
    public long BoardID { get; private set; } = -1;

    //Puzzle / Course Question Participants List
    public Dictionary<long, BasePlayer> Participants { get; } = new Dictionary<long, BasePlayer>();

    /// <summary>
    /// Copied from GameStart.gameType by a plain enum cast and not reset by loads of other modes.
    /// </summary>
    public MessageDataConstants.GameType GameType { get; private set; } = MessageDataConstants.GameType.OneVsOne;

    /// <summary>
    /// True for spectators or when GameStart reports one player per team. OnGameEndClick uses it to
    /// choose between a confirmed direct GameEndRequest and a team suggestion.
    /// </summary>
    public bool IsOneOnOne { get; private set; } = false;

    public bool SendValidateMove { get; set; } = true;

    //Team Strength
    public int MyTeamStrength { get; private set; }

    /// <summary>
    /// Derived in UpdateGameChatNotification as the latest chat id minus the last-read id stored
    /// for this board.
    /// </summary>
    public int TotalUnreadMessages { get; private set; } 
        
    public Puzzle PuzzleQuestion { get; private set; }

    public CourseQuestion CourseQuestion { get; private set; }

    /// <summary>
    /// First set by comparing the board with the locally stored watched board, then recomputed in
    /// OnPlayerList only while it is still false.
    /// </summary>
    public bool IsSpectator { get; private set; } = false;

    /// <summary>
    /// Becomes true when OnGameEnd runs; nothing in this class sets it back.
    /// </summary>
    public bool IsGameComplete { get; private set; } = false;

    /// <summary>
    /// True only when the load data carried an AddCourseQuestion entry; it is reset on every
    /// onSceneLoad.
    /// </summary>
    public bool CoursePanel { get; private set; }

    /// <summary>
    /// Lays out the two banners before any scene data arrives. In landscape a 720-wide bottom panel
    /// sits on the right edge and the top banner is rotated to fill the rest on the left. In
    /// portrait the top banner takes an 825-high strip at the top and the bottom banner takes the
    /// remaining height.
    /// </summary>
    protected override void Awake()
    {
        // base awake
        base.Awake();

        if (GlobalData.Instance.IsLandscape)
        {
            ViewUtils.SetSize(bottomBG, new Vector2(720, GameConstants.TOTAL_SCREEN_HEIGHT));
            // The centre x is the right edge minus half the width, so with width 720 the centre
            // sits 360 units in from RIGHT_END and the panel touches that edge.
            ViewUtils.SetPosition(bottomBG, new Vector2(GameConstants.RIGHT_END - bottomBG.sizeDelta.x * 0.5f, 0));
            
            // After the 90 degree rotation the rect's local height runs along the screen's x axis.
            // That is why the size below swaps screen height and width and the position uses
            // sizeDelta.y for the horizontal offset.
            topBG.Rotate(0, 0, 90);
            // The width is the screen height, and the height is the screen width minus the bottom
            // panel, so together the two banners span the full screen width.
            ViewUtils.SetSize(topBG, new Vector2(GameConstants.TOTAL_SCREEN_HEIGHT, 
                GameConstants.TOTAL_SCREEN_WIDTH - bottomBG.sizeDelta.x));
            ViewUtils.SetPosition(topBG, new Vector2(GameConstants.LEFT_END + topBG.sizeDelta.y * 0.5f, 0));
        }
        else
        {
            ViewUtils.SetSize(topBG, new Vector2(GameConstants.TOTAL_SCREEN_WIDTH, 825));
            // Centred half its height below TOP_END (412.5 below for the 825 height), so its top
            // edge meets TOP_END.
            ViewUtils.SetPosition(topBG, new Vector2(0, GameConstants.TOP_END - topBG.sizeDelta.y * 0.5f));

            // Takes whatever height the top banner leaves and is centred half that height above
            // BOTTOM_END, so its lower edge rests on BOTTOM_END.
            ViewUtils.SetSize(bottomBG, new Vector2(GameConstants.TOTAL_SCREEN_WIDTH,
                GameConstants.TOTAL_SCREEN_HEIGHT - topBG.sizeDelta.y));
            ViewUtils.SetPosition(bottomBG, new Vector2(0, GameConstants.BOTTOM_END + bottomBG.sizeDelta.y * 0.5f));
        }
    }

    /// <summary>
    /// Picks the handler from the first matching key, tested in the order written, so load data
    /// carrying several keys uses the earliest one. Each branch also sets its own mode's state.
    /// After the chain the handler gets scene data, layers and banners, then builds background,
    /// board, notations and peripherals in that order.
    /// </summary>
    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);
        
        // Cleared before the branches so only the chosen branch can turn them on. IsSpectator,
        // PuzzleQuestion, CourseQuestion and CoachingID are not reset here and keep their earlier
        // values until some branch overwrites them.
        IsOneOnOne = false;
        CoursePanel = false;
        // Visible by default; the coaching branches hide it for anyone not in the coach list.
        backButton.SetActive(true);
        
        Messages.GameStart gameStart = null;
        if (loadData.ContainsKey(nameof(Messages.GameStart)))
        {
            gameStart = (Messages.GameStart) loadData[nameof(Messages.GameStart)];
            
            BoardID = gameStart.boardId;
            GameType = (MessageDataConstants.GameType) gameStart.gameType;
            // A board counts as spectated when its id equals the watchBoardID kept in local
            // storage; OnLobbyResponse clears that key.
            IsSpectator = gameStart.boardId == LocalStorageUtils.getLongValue("watchBoardID");
            LocalStorageUtils.storeLocally("currentBoardID", BoardID);

            // Spectators always get the individual view, as do players whose team allows exactly
            // one player. For example, maxPlayersInMyTeam 3 for a non-spectator gives the team
            // view.
            if (IsSpectator || gameStart.maxPlayersInMyTeam == 1)
            {
                IsOneOnOne = true;
                gameViewHandler = new IndividualGameViewHandler();
            }
            else 
                gameViewHandler = new TeamGameViewHandler();
            
            // Set for both handler kinds; this controller's ComputerLevel property reads it back
            // from the handler.
            gameViewHandler.ComputerLevel = gameStart.computerLevel;
        }
        else if (loadData.ContainsKey("CreatePuzzle"))
        {
            gameViewHandler = new CreatePuzzleViewHandler();
        }
        else if (loadData.ContainsKey("PuzzleStart"))
        {
            SolvePuzzleResponse solve = (SolvePuzzleResponse)loadData["PuzzleStart"];

            // The puzzle is looked up by id in the cached GameData rather than taken from the
            // response.
            PuzzleQuestion = GameData.Instance.GetPuzzle(solve.puzzleId);
            
            gameViewHandler = new SolvePuzzleViewHandler();
        }
        else if (loadData.ContainsKey("DiscussPuzzle"))
        {
            DiscussPuzzleResponse discuss = (DiscussPuzzleResponse)loadData["DiscussPuzzle"];

            PuzzleQuestion = discuss.puzzleLink.puzzle;

            // Participants are rebuilt from scratch. Dictionary.Add throws ArgumentException on a
            // repeated key, so playerIds must be unique in this branch.
            int count = discuss.participants.Count;
            Participants.Clear();
            for (int i = 0; i < count; i++)
                Participants.Add(discuss.participants[i].playerId, discuss.participants[i]);

            gameViewHandler = new DiscussPuzzleViewHandler();
        }
        else if (loadData.ContainsKey("DiscussCourse"))
        {
            DiscussCourseQuestionResponse discuss = (DiscussCourseQuestionResponse)loadData["DiscussCourse"];

            CourseQuestion = discuss.question;

            int count = discuss.participants.Count;
            Participants.Clear();
            for (int i = 0; i < count; i++)
            {
                // Here a repeated playerId is skipped, so the first entry with that id is the one
                // kept.
                if(!Participants.ContainsKey(discuss.participants[i].playerId))
                    Participants.Add(discuss.participants[i].playerId, discuss.participants[i]);
            }

            gameViewHandler = new DiscussCourseViewHandler();
        }
        else if (loadData.ContainsKey(nameof(AddCourseQuestion)))
        {
            gameViewHandler = new CourseQuestionViewHandler();
            // This is the only mode that sets CoursePanel.
            CoursePanel = true;
        }
        else if (loadData.ContainsKey(nameof(SolveCourseQuestion)))
        {
            gameViewHandler = new CourseAnswerViewHandler();
        }
        else if (loadData.ContainsKey(nameof(MessageDataConstants.OnlineCourseTable)))
        {
            gameViewHandler = new OnlineCoachingViewHandler();
            // The start message carries the coaching item. Its coachingID becomes CoachingID, and
            // IsOnlineCoaching (true above zero) gates every coaching handler further down.
            var startCoaching = (StartOnlineCoaching)loadData[nameof(MessageDataConstants.OnlineCourseTable)];
            
            CoachingID = startCoaching.coachingItem.coachingID;
            // The local player is a coach when their id is in the item's coach list; everyone else
            // loses the back button.
            AmIOnlineCoach = startCoaching.coachingItem.coachList.Contains(PlayerInfo.Instance.playerId);
            backButton.SetActive(AmIOnlineCoach);
        }
        else if (loadData.ContainsKey(nameof(MessageDataConstants.OnlineCourseReconTable)))
        {
            // Reconnecting to a running session follows the same path, using the reconnection
            // message's coaching item.
            gameViewHandler = new OnlineCoachingViewHandler();
            var reconnection = (OnCoachingReconnection) loadData[nameof(MessageDataConstants.OnlineCourseReconTable)];
            
            CoachingID = reconnection.coachingItem.coachingID;
            AmIOnlineCoach = reconnection.coachingItem.coachList.Contains(PlayerInfo.Instance.playerId);
            backButton.SetActive(AmIOnlineCoach);
        }

        // sceneLoadData here is the base controller's field, not the loadData argument.
        gameViewHandler.SceneLoadData = sceneLoadData;

        //Pass layers
        gameViewHandler.Layer1 = layer1;
        gameViewHandler.Layer2 = layer2;
        gameViewHandler.Layer3 = layer3;

        //Pass Banners
        gameViewHandler.TopBG = topBG;
        gameViewHandler.BottomBG = bottomBG;

        // The order is background, board, notations, then other peripherals; the handler receives
        // both background objects at this step.
        gameViewHandler.CreateBackground(teamGameBG, oneVsOneBG);

        gameViewHandler.CreateBoardView();
        gameViewHandler.CreateNotationsView();
        gameViewHandler.CreateOtherPeripherals();

        // The busy cursor is hidden only after every view has been created.
        PopupLayer.Instance.HideBusyCursor(0);
    }

    /// <summary>
    /// Turns the one-vs-one background on and the team background off, whatever the current mode.
    /// </summary>
    public void SetSingleFullScreenBG()
    {
        oneVsOneBG.SetActive(true);
        teamGameBG.SetActive(false);
    }

    public RectTransform TopBG => topBG;

    public RectTransform BottomBG => bottomBG;

    /// <summary>
    /// True for the create, solve and discuss puzzle handlers; course modes do not count here.
    /// </summary>
    public bool IsPuzzleView => gameViewHandler is DiscussPuzzleViewHandler
                                || gameViewHandler is SolvePuzzleViewHandler 
                                || gameViewHandler is CreatePuzzleViewHandler;

    /// <summary>
    /// Also true for a handler whose course question type is Puzzle, so course questions of that
    /// type count as puzzle solving.
    /// </summary>
    public bool IsPuzzleSolving => gameViewHandler is SolvePuzzleViewHandler 
                                   || gameViewHandler.GetCourseQuestionType == MessageDataConstants.CourseQuestionType.Puzzle;

    public bool IsPuzzleDiscussion => gameViewHandler is DiscussPuzzleViewHandler;

    /// <summary>
    /// CoachingID starts at -1, so this stays false until a coaching branch of onSceneLoad stores
    /// an id above zero.
    /// </summary>
    public bool IsOnlineCoaching => CoachingID > 0;

    protected override long CurrentlySolvingFileID => gameViewHandler.CurrentlySolvingFileID;

    #region Online Coaching
    public long CoachingID { get; private set;} = -1;

    /// <summary>
    /// Id of the coach currently driving the board. Incoming PresentBoardState updates it,
    /// AmIControllingCoach compares it with the local player, and it stays -1 until set.
    /// </summary>
    public long ControllingCoachID { get; set; } = -1;

    /// <summary>
    /// The setter folds in IsOnlineCoaching, so a request to go live outside a session stores
    /// false. For example, with CoachingID -1, setting IsLiveCoaching = true leaves the backing
    /// field false.
    /// </summary>
    public bool IsLiveCoaching
    {
        get => isLiveCoaching;
        private set => isLiveCoaching = IsOnlineCoaching && value;
    }

    public bool MuteAllUsers { get; set; } = false;

    public bool AmIOnlineCoach { get; private set; } = false;

    /// <summary>
    /// Does nothing outside online coaching. Otherwise it stores the live flag, optionally
    /// broadcasts GoLive, and may follow with a board snapshot. The live icon is refreshed in every
    /// coaching case, including calls from OnGoLive that send nothing.
    /// </summary>
    public void SetLiveCoaching(bool isLive, bool sendLiveMessage, bool sendPresentBoardState)
    {
        if (IsOnlineCoaching)
        {
            IsLiveCoaching = isLive;

            if (sendLiveMessage)
            {
                // GoLive carries IsLiveCoaching as read back after the setter, not the raw isLive
                // argument.
                GoLive goLive = new GoLive()
                {
                    coachindID = CoachingID,
                    isLive = IsLiveCoaching
                };

                MessageHandler.Instance.SendMessage(goLive, false);

                //currently being live and its switch off since coach rejoined
                if (IsLiveCoaching || sendPresentBoardState)
                {
                    //send coach state so that new student could join in between
                    PresentBoardState state = new PresentBoardState()
                    {
                        coachingID = CoachingID,
                        controllingCoachID = ControllingCoachID,
                        fen = Board.Instance.FreeMovement ? Board.Instance.GetCurrentBoardFENString(null) : Board.Instance.InitialFEN,
                        topic = Board.Instance.DescriptionInput,
                        coachPgnSoFar = gameViewHandler.GetPGNMoveListString(false, true),
                        studentPgnSoFar = gameViewHandler.GetPGNMoveListString(true, true),
                        arrowsList = Board.Instance.GetAllArrows<CoachingArrow>(),
                        isWhiteAtTheBottom = Board.Instance.WhiteAtTheBottom,
                        selectedLink = gameViewHandler.GetCoachingSelectedLink(),
                        selectedSquare = Board.Instance.GetAllSelectedSquares<CoachingSelectedSquares>()
                    };

                    // The snapshot goes out only inside the sendLiveMessage branch, so
                    // sendPresentBoardState has no effect on its own. Its FEN is the current
                    // position under free movement and the initial FEN otherwise, sent with both
                    // move lists, arrows, selected squares, orientation and the selected link.
                    MessageHandler.Instance.SendMessage(state, false);
                }
            }

            // Runs whether or not any message was sent.
            Board.Instance.SetLiveIcon();
        }
    }
        
    /// <summary>
    /// True only for the coach whose id matches ControllingCoachID, and only while the session is
    /// live.
    /// </summary>
    public bool IsCoachLiveCoaching => AmIControllingCoach && IsLiveCoaching;

    public bool AmIControllingCoach => ControllingCoachID == PlayerInfo.Instance.playerId;

    /// <summary>
    /// Read from the handler on every access.
    /// </summary>
    public List<long> CoachingMembersList => gameViewHandler.CoachingMembersList;
    #endregion

    /// <summary>
    /// These level and tournament values come straight from the handler, so they reflect whatever
    /// the chosen mode reports.
    /// </summary>
    public int ComputerLevel => gameViewHandler.ComputerLevel;

    public bool IsTournament => gameViewHandler.IsTournament;

    public bool IsLiveVideoTournament => gameViewHandler.IsLiveVideoTournament;

    public long TournamentID => gameViewHandler.TournamentID;

    public bool IsVideoCallTournament => gameViewHandler.IsVideoCallTournament;

    public void UpdateAllPlayersVolume(float volume)
    {
        gameViewHandler.UpdateAllPlayersVolume(volume);
    }

    /// <summary>
    /// Backing field for IsLiveCoaching; in this class it is written only through that setter.
    /// </summary>
    private bool isLiveCoaching;

    /// <summary>
    /// Returns the one stored TournamentItem when tournamentID is zero or negative, or when its tID
    /// matches, and null otherwise. For example, a stored tID of 12 and a request for 15 gives
    /// null.
    /// </summary>
    protected override TournamentItem getTournamentItem(long tournamentID)
    {
        TournamentItem tournamentItem = GlobalData.Instance.GetStoredSocketMessage<TournamentItem>();
        if (tournamentItem != null)
        {
            if (tournamentID <= 0 || tournamentItem.tID == tournamentID)
                return tournamentItem;
        }

        return null;
    }

    /// <summary>
    /// Shows the popup only when the handler reports a tournament id above zero and a
    /// TournamentItem is stored; otherwise nothing happens.
    /// </summary>
    public override void ShowInfoPopup()
    {
        if (TournamentID > 0)
        {
            var tournamentObj = GlobalData.Instance.GetStoredSocketMessage<TournamentItem>();
            if (tournamentObj != null)
            {
                ShowTournamentInfoPopup(tournamentObj, null, gameViewHandler.SelectedTournamentCategory);
            }
        }
    }

    public List<CourseAnswerVariation> CorrectAnswerList => gameViewHandler.GetCorrectAnswerList();

    /// <summary>
    /// The members from here to AddAnalysisMove only pass through to the handler, where the board
    /// and notation behaviour for each mode lives.
    /// </summary>
    public void BoardIsReady()
    {
        gameViewHandler.BoardIsReady();
    }

    public void RecordMove(List<string[]> recordList)
    {
        gameViewHandler.RecordMove(recordList);
    }

    public void AutoCallRemoveLastMove()
    {
        gameViewHandler.AutoCallRemoveLastMove();
    }

    public void AutoStopMovePlay()
    {
        gameViewHandler.AutoStopMovePlay();
    }

    public void ClearMoveNotations()
    {
        gameViewHandler.ClearMoveNotations();
    }

    public void AppendMoveNotation(List<string[]> moveList)
    {
        gameViewHandler.AppendMoveNotation(moveList);
    }

    public void AddAnalysisMove(List<string[]> moveList)
    {
        gameViewHandler.AddAnalysisMove(moveList);
    }

    /// <summary>
    /// Closes the PGN list and wars popups if they are open, then hands the data to the handler.
    /// </summary>
    public void OnPGNData(PGNLinkData pgnData)
    {
        if (PrefabHandler.Instance.IsOpen<PGNListPopup>())
            PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>(null, true).hidePopup();
        if (PrefabHandler.Instance.IsOpen<MyWarsPopup>())
            PrefabHandler.Instance.getSingleTonPrefabs<MyWarsPopup>(null, true).hidePopup();
        
        gameViewHandler.OnPGNData(pgnData);
    }

    /// <summary>
    /// After the base handling, any new node whose fileType is not None is treated as a course
    /// question and appended by its file id.
    /// </summary>
    public override void OnAddNewNodeResponse(AddNewNodeResponse newNodeResponse)
    {
        base.OnAddNewNodeResponse(newNodeResponse);
        
        //check if there was a question added
        if(newNodeResponse.newNode.fileType != (int)MessageDataConstants.CourseQuestionType.None)
            gameViewHandler.AppendCourseQuestion(newNodeResponse.newNode.fileID);
    }

    public void AppendCourseQuestion(long fileID)
    {
        gameViewHandler.AppendCourseQuestion(fileID);
    }
    
    public override void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        gameViewHandler.OnAppendCourseQuestionResponse(response);
    }

    /// <summary>
    /// Base processing runs first, then the handler receives the same group.
    /// </summary>
    protected override void handleChatGroup(ChatGroup chatGroup)
    {
        base.handleChatGroup(chatGroup);

        gameViewHandler.HandleChatGroup(chatGroup);
    }

    /// <summary>
    /// Parents the masker under layer3's transform.
    /// </summary>
    public void ShowGameMasker()
    {
        PrefabHandler.Instance.getNewPrefab<GameMasker>(layer3.transform, true);
    }

    /// <summary>
    /// Kept so CloseGameMenuPopup and UpdateGameChatNotification can reach the menu after
    /// ShowGameMenu.
    /// </summary>
    private GameMenuPopup gameMenuPopup;
    /// <summary>
    /// Limits draw requests to one per move. It is set after a confirmed one-on-one end request and
    /// cleared in OnMakeMoveResponse.
    /// </summary>
    private bool drawRequested = false;

    public void ShowGameMenu()
    {
        gameMenuPopup = PrefabHandler.Instance.getSingleTonPrefabs<GameMenuPopup>(PopupLayer.Instance.Layer1);
        gameMenuPopup.SlidePopup(3);
        gameMenuPopup.showPopup(0f);
    }

    /// <summary>
    /// A draw maps to request type 1 and a resignation to 2. A draw is refused first when it is not
    /// the player's turn or a request was already made since the last move. One-on-one games
    /// confirm and then send a GameEndRequest, while team games send a SendGameEndSuggestion at
    /// once without a popup.
    /// </summary>
    public void OnGameEndClick(bool isDraw)
    {
        int endType = isDraw ? 1 : 2;
        if (isDraw)
        {
            if (!Board.Instance.IsMyTimerRunning)
            {
                //cannot request for a draw now
                InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
                popup.SetMessage("Not Your Turn", "You can request for a draw only in your turn.", "Okay");
                popup.showPopup();
                return;
            }

            if (drawRequested)
            {
                //draw request limit reached
                InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
                popup.SetMessage("Limit Reached", "Only 1 draw request is allowed per move.", "Okay");
                popup.showPopup();
                return;
            }
        }

        if (IsOneOnOne)
        {
            string title = "Draw";
            string message = "Are you sure?";
            if (!isDraw)
            {
                title = "Resign";
                message = "Are you sure?";
            }

            var popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
            popup.SetMessage(title, message);
            popup.SetCallback(() =>
                {
                    GameEndRequest gameEndRequest = new GameEndRequest();
                    gameEndRequest.boardId = BoardID;
                    gameEndRequest.teamId = MyTeamID;
                    gameEndRequest.requestType = endType;

                    MessageHandler.Instance.SendMessage(gameEndRequest, false);

                    popup.hidePopup();
                    CloseGameMenuPopup();

                    // Set after confirmation for both draw and resign, and cleared by the next
                    // move response.
                    drawRequested = true;
                }
                , popup.hidePopup);
            popup.showPopup();
        }
        else
        {
            // The team path leaves drawRequested unchanged, so the per-move limit only tracks
            // confirmed one-on-one requests.
            SendGameEndSuggestion sendGameEndSuggestion = new SendGameEndSuggestion();
            sendGameEndSuggestion.boardId = BoardID;
            sendGameEndSuggestion.teamId = MyTeamID;
            sendGameEndSuggestion.endType = endType;

            MessageHandler.Instance.SendMessage(sendGameEndSuggestion, true);
        }
    }

    /// <summary>
    /// Becoming available sends type 1 with duration -1. Going away asks for a vacation length and
    /// sends type 2 with 1296000 for the 15 Days button or 604800 for 7 Days. Those durations equal
    /// the day counts in seconds: 15 × 86400 and 7 × 86400.
    /// </summary>
    public void OnAvailabilityChange(bool isAvailable)
    {
        if (isAvailable)
        {
            sendAvailabilityChangeMessage(1, -1);
        }
        else
        {
            var popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
            popup.SetMessage("On Vacation", "Select your vacation duration");
            popup.SetYesNoButtonText("15 Days", "7 Days", 40);
            popup.SetCallback(() =>
                {
                    sendAvailabilityChangeMessage(2, 1296000L);
                    CloseGameMenuPopup();
                }
                , () =>
                {
                    sendAvailabilityChangeMessage(2, 604800L);
                    CloseGameMenuPopup();
                });
            popup.showPopup();
        }
    }

    void sendAvailabilityChangeMessage(int available, long duration)
    {
        SendAvailabilityType msgSend = new SendAvailabilityType();
        msgSend.availabilityType = available;
        msgSend.duration = duration;

        MessageHandler.Instance.SendMessage(msgSend, true);
    }

    public void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        gameViewHandler.SendMoveSuggestion(replyChatId, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
    }

    /// <summary>
    /// The vote carries BoardID, which stays -1 outside game loads.
    /// </summary>
    public void SendVoteRequest(int chatID, bool vote)
    {
        ChatVoteRequest chatVote = new ChatVoteRequest();
        chatVote.chatId = chatID;
        chatVote.vote = vote;
        chatVote.boardId = BoardID;

        MessageHandler.Instance.SendMessage(chatVote, true);
    }

    public void OnSendGameChat(string message, long chatTeamID)
    {
        gameViewHandler.OnSendGameChat(message, chatTeamID);
    }

    /// <summary>
    /// Handles only draw offers (request type 1) and ignores other types. The yes button accepts,
    /// and a rejection is sent from the popup's close callback.
    /// </summary>
    public void OnGameEndRequest(GameEndRequest gameEndRequest)
    {
        if (gameEndRequest.requestType == 1)
        {
            var popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            popup.SetMessage("Draw", "Your opponent is offering a Draw.\nWould you like to accept it?");
            popup.SetCallback(() =>
                {
                    //accepted
                    popup.PopupCloseCallback = null;
                    // The close callback is cleared before hiding, so an accepted offer cannot
                    // also send a rejection.
                    popup.hidePopup();
                    sendGameEndResponse(true);
                }
                , () => { popup.hidePopup(); });

            // Set after the buttons so the rejection comes from the popup's close path, not from
            // the no button itself.
            popup.PopupCloseCallback = delegate { sendGameEndResponse(false); };
            popup.showPopup();
        }
    }

    private void sendGameEndResponse(bool accept)
    {
        GameEndResponse gameEndResponse = new GameEndResponse();
        gameEndResponse.boardId = BoardID;
        gameEndResponse.teamId = MyTeamID;
        gameEndResponse.acceptType = accept;

        MessageHandler.Instance.SendMessage(gameEndResponse, false);
    }

    /// <summary>
    /// Only a rejected draw shows a notice; an acceptance shows nothing here.
    /// </summary>
    public void OnGameEndResponse(GameEndResponse gameEndResponse)
    {
        if (!gameEndResponse.acceptType)
        {
            InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            popup.ShowCloseButton = true;
            popup.SetMessage("Draw", "Your opponent rejected the draw offer.", "Okay");
            popup.showPopup();
        }
    }

    /// <summary>
    /// Does nothing when the menu has never been shown.
    /// </summary>
    public void CloseGameMenuPopup()
    {
        if (gameMenuPopup != null)
            gameMenuPopup.hidePopup();
    }

    public void OnFlipBoardClick()
    {
        gameViewHandler.OnFlipBoardClick();
    }

    public void SetBoardWithWhite()
    {
        gameViewHandler.SetBoardWithWhite();
    }

    public void OnBoardSetup(BoardSetup boardSetup)
    {
        gameViewHandler.OnBoardSetup(boardSetup);
    }

    public void OnTournamentGameInfo(TournamentGameInfo tournamentGameInfo)
    {
        gameViewHandler.OnTournamentGameInfo(tournamentGameInfo);
    }

    /// <summary>
    /// Works only once a BoardSetup is stored, since the team id and strength depend on its colour
    /// flag. If either side moved between one player and several, the join is resent and the rest
    /// is skipped. Otherwise it refreshes spectator status, the one-vs-team flag, player views,
    /// chat icon, team id and strength, then forwards the list.
    /// </summary>
    public void OnPlayerList(PlayerList playerList)
    {
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        if (boardSetup != null)
        {
            int whiteTeamCount = playerList.whiteTeamPlayers.Count;
            int blackTeamCount = playerList.blackTeamPlayers.Count;

            PlayerList oldPlayerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
            // The new list is stored before the comparison; the previous one is already held in
            // oldPlayerList.
            GlobalData.Instance.StoreSocketMessage(playerList);

            if (oldPlayerList != null)
            {
                int oldWhiteCount = oldPlayerList.whiteTeamPlayers.Count;
                int oldBlackCount = oldPlayerList.blackTeamPlayers.Count;

                // Only crossings of the one-player boundary count. For example, white going from 1
                // to 2 players triggers a rejoin, while 2 to 3 does not.
                if (oldWhiteCount == 1 && whiteTeamCount > 1 || oldWhiteCount > 1 && whiteTeamCount == 1
                                                              || oldBlackCount == 1 && blackTeamCount > 1
                                                              || oldBlackCount > 1 && blackTeamCount == 1)
                {
                    //your team strength changed, resend JOIN message
                    BaseController.Instance.SendPlayerJoin(BoardID);
                    // Returns before MyTeamID and MyTeamStrength are updated, so they keep their
                    // earlier values on this path.
                    return;
                }
            }

            //check if spectator
            if (!IsSpectator)
            {
                // A player found in neither team list is marked a spectator. Once IsSpectator is
                // true this check is skipped, so it is never turned back to false here.
                bool amIPlaying = false;
                for (int i = 0; i < whiteTeamCount; i++)
                {
                    if (playerList.whiteTeamPlayers[i].playerId == PlayerInfo.Instance.playerId)
                    {
                        amIPlaying = true;
                        break;
                    }
                }

                if (!amIPlaying) //if not, then check black team
                {
                    for (int i = 0; i < blackTeamCount; i++)
                    {
                        if (playerList.blackTeamPlayers[i].playerId == PlayerInfo.Instance.playerId)
                        {
                            amIPlaying = true;
                            break;
                        }
                    }
                }

                IsSpectator = !amIPlaying;
            }

            // True when one side has at most one player and the other has several. For example, 1
            // vs 3 gives true, while 2 vs 2 and 1 vs 1 give false.
            gameViewHandler.OneVsTeam = whiteTeamCount <= 1 && blackTeamCount > 1
                                        || whiteTeamCount > 1 && blackTeamCount <= 1;
            // CreatePlayers runs before MyTeamID and MyTeamStrength change below.
            gameViewHandler.CreatePlayers();
            if (GameBottomBar.Instance != null)
                GameBottomBar.Instance.CheckChatIcon();

            // Team id and strength follow the colour in BoardSetup; for example, black with 3
            // black players gives MyTeamStrength 3.
            if (boardSetup.isMyColorWhite)
            {
                MyTeamID = playerList.whiteTeamId;
                MyTeamStrength = whiteTeamCount;
            }
            else
            {
                MyTeamID = playerList.blackTeamId;
                MyTeamStrength = blackTeamCount;
            }
           
            gameViewHandler.OnPlayerList(playerList);
        }
    }

    public void ShowOpponentsChatWindow()
    {
        GameChattingPanel chattingPopup = PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>(PopupLayer.Instance.Layer2);
        chattingPopup.SlidePopup(3);
        chattingPopup.showPopup();
    }

    public void RequestPuzzleDiscussionEnd()
    {
        gameViewHandler.RequestPuzzleDiscussionEnd();
    }

    /// <summary>
    /// Puzzle and course responses here are forwarded unchanged; this controller keeps no state for
    /// them.
    /// </summary>
    public void OnValidatePuzzleMoveResponse(ValidatePuzzleMoveResponse moveResponse)
    {
        gameViewHandler.OnValidatePuzzleMoveResponse(moveResponse);
    }

    public void OnTryingCourseAnswerResponse(TryingCourseAnswerResponse moveResponse)
    {
        gameViewHandler.OnTryingCourseAnswerResponse(moveResponse);
    }

    public void OnPuzzleParticipants(PuzzleParticipants participants)
    {
        gameViewHandler.OnPuzzleParticipants(participants);
    }

    public void OnNewPuzzleSubmission(NewPuzzleSubmission puzzleSubmission)
    {
        gameViewHandler.OnNewPuzzleSubmission(puzzleSubmission);
    }

    public void ShowPuzzleParticipantsPopup()
    {
        gameViewHandler.ShowPuzzleParticipantsPopup();
    }

    public void OnTopRightMenuClick()
    {
        gameViewHandler.OnTopRightMenuClick();
    }

    /// <summary>
    /// The coaching flag is set on the menu before it is shown.
    /// </summary>
    public void ShowUploadGamesMenuPopup(bool forOnlineCoaching)
    {
        UploadGamesMenuPopup menuPopup = PrefabHandler.Instance.getSingleTonPrefabs<UploadGamesMenuPopup>(PopupLayer.Instance.Layer2);
        menuPopup.IsOnlineCoaching = forOnlineCoaching;
        menuPopup.SlidePopup(0);
        menuPopup.showPopup();
    }

    /// <summary>
    /// The busy cursor is hidden after the handler has applied the state.
    /// </summary>
    public void OnCurrentBoardState(CurrentBoardState currentBoard)
    {
        gameViewHandler.OnCurrentBoardState(currentBoard);
        PopupLayer.Instance.HideBusyCursor(0);
    }

    public void OnMakeMoveResponse(MakeMoveResponse makeMove)
    {
        // Each move response allows one new draw request.
        drawRequested = false;
        gameViewHandler.OnMakeMoveResponse(makeMove);
    }

    public void OnTimeSync(TimeSync timeSync)
    {
        gameViewHandler.OnTimeSync(timeSync);
    }

    public void OnGameChatList(GameChatList chatList)
    {
        gameViewHandler.OnGameChatList(chatList);
    }

    public void OnGameChat(GameChat gameChat)
    {
        gameViewHandler.OnGameChat(gameChat);
    }

    public void OnPuzzleChatList(PuzzleChatList chatList)
    {
        gameViewHandler.OnPuzzleChatList(chatList);
    }

    /// <summary>
    /// Puzzle, course and coaching chats all go to the handler's single OnDiscussionChat, while
    /// game chat has its own entry points.
    /// </summary>
    public void OnPuzzleChat(PuzzleChat puzzleChat)
    {
        gameViewHandler.OnDiscussionChat(puzzleChat);
    }

    public void OnCourseChatList(CourseChatList chatList)
    {
        gameViewHandler.OnCourseChatList(chatList);
    }

    public void OnCourseChat(CourseChat courseChat)
    {
        gameViewHandler.OnDiscussionChat(courseChat);
    }

    public void OnOnlineCoachingChat(OnlineCoachingChat coachingChat)
    {
        gameViewHandler.OnDiscussionChat(coachingChat);
    }
            
    /// <summary>
    /// The side to move comes from the puzzle flag, or else from the second space-separated FEN
    /// field of a course question, with white assumed when that field is missing. questionType
    /// stays -1 for puzzles.
    /// </summary>
    public void ShowPuzzleScoreDetailsPopup(BaseSolvePlayer solvePlayer, PuzzleRatingCalculation ratingCalculation)
    {
        bool isWhiteToPlay = false;
        int questionType = -1;
        if (PuzzleQuestion != null)
        {
            isWhiteToPlay = PuzzleQuestion.isWhiteToPlay;
        }
        else if (CourseQuestion  != null)
        {
            string[] strArray = CourseQuestion.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
            // For a FEN whose second field is b, strArray[1] is "b" and isWhiteToPlay is false; a
            // FEN with a single field gives true.
            isWhiteToPlay = strArray.Length <= 1 || "w".Equals(strArray[1]);
            questionType = CourseQuestion.questionItem.type;
        }

        var popup = PrefabHandler.Instance.getSingleTonPrefabs<ScoreCalculationDetailsPopup>(PopupLayer.Instance.Layer2);
        // The popup is shown first and filled by SetData afterwards.
        popup.showPopup();
        popup.SetData(solvePlayer, isWhiteToPlay, ratingCalculation, questionType);
    }

    /// <summary>
    /// Ignored unless the ended discussion is the current puzzle. Non-owners see a notice and
    /// return to scene 3 with the My Puzzles list once it closes, while the owner returns straight
    /// away.
    /// </summary>
    public void OnPuzzleDiscussionEnd(EndDiscussionResponse endDiscussion)
    {
        if (PuzzleQuestion != null && PuzzleQuestion.puzzleId == endDiscussion.puzzleId)
        {
            string title, message;
            if (PuzzleQuestion.owner.playerId != PlayerInfo.Instance.playerId)
            {
                title = "End of Discussion";

                // The owner's name replaces the <0> placeholder.
                message = "<0> has ended this discussion.\nThank you for your participation.".Replace("<0>", PuzzleQuestion.owner.name);

                InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                popup.PopupCloseCallback = delegate
                {
                    Dictionary<string, object> loadData = new Dictionary<string, object>();
                    loadData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
                    Scene0Controller.SwitchScene(3, loadData);
                };
                popup.SetMessage(title, message, "Okay");
                popup.showPopup();
            }
            else
            {
                Dictionary<string, object> loadData = new Dictionary<string, object>();
                loadData.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
                Scene0Controller.SwitchScene(3, loadData);
            }
        }
    }

    /// <summary>
    /// The unread count is latestChatId minus the last-read chat id stored under the board id as a
    /// string; for example, latest 42 and stored 37 give 5.
    /// </summary>
    public void UpdateGameChatNotification(int latestChatId)
    {
        TotalUnreadMessages = latestChatId - LocalStorageUtils.getIntValue(Instance.BoardID + "");

        gameViewHandler.UpdateGameChatNotification();

        // The menu popup is refreshed only while it is open.
        if (gameMenuPopup != null && gameMenuPopup.IsOpen)
            gameMenuPopup.UpdateGameChatNotification();
    }

    public void OnChatVoteResponse(ChatVoteResponse voteResponse)
    {
        gameViewHandler.OnChatVoteResponse(voteResponse);
    }

    /// <summary>
    /// An unforced call while TeamGameChat has analysis moves asks first, and confirming re-enters
    /// with forceUploadFen true. Otherwise the upload menu is closed and the FEN popup opens,
    /// handing its FEN to OnFENPaste when it closes.
    /// </summary>
    public void OnUploadFENClick(bool forceUploadFen = false)
    {
        if (!forceUploadFen && TeamGameChat.Instance != null && TeamGameChat.Instance.HasAnalysisMove)
        {
            var confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmation.SetMessage("Clear Moves Data?", "Uploading a FEN will clear all the moves you have made so far.\nDo you want to continue?");
            confirmation.SetYesNoButtonText("Clear Moves", "Cancel", 35);
            confirmation.SetCallback(() =>
                {
                    OnUploadFENClick(true);
                    confirmation.hidePopup();
                }
                , confirmation.hidePopup);
            confirmation.showPopup();
        }
        else
        {
            if (PrefabHandler.Instance.IsOpen<UploadGamesMenuPopup>())
                PrefabHandler.Instance.getSingleTonPrefabs<UploadGamesMenuPopup>(null, true).hidePopup();
            
            var uploadPopup = PrefabHandler.Instance.getSingleTonPrefabs<FenUploadPopup>(PopupLayer.Instance.Layer2);
            // The callback reads the popup's FEN at close time and marks the paste as coming from
            // the popup, which lets an error reopen the upload.
            uploadPopup.PopupCloseCallback = delegate { OnFENPaste(uploadPopup.FEN, true); };
            uploadPopup.showPopup();
        }
    }

    /// <summary>
    /// Empty input is ignored. Otherwise the board switches to free movement and is set up from the
    /// FEN, with the side to move from its second field (white if absent), and the selected pawn is
    /// cleared. Any error text appears as a popup that reopens the upload when the FEN came from
    /// the popup, or as a toast otherwise.
    /// </summary>
    public void OnFENPaste(string fen, bool fromFENUploadPopup = false)
    {
        if (fen.Length > 0)
        {
            Board.Instance.FreeMovement = true;
            
            string[] strArray = fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
            bool whiteToPlay = strArray.Length <= 1 || "w".Equals(strArray[1]);
            
            // Returns an error message, where null or empty counts as success.
            string message = Board.Instance.SetupInitialBoard(fen, whiteToPlay, 0, true, true);
            // Move-colour listeners are notified after setup, since the side to move may have
            // changed.
            Board.Instance.MoveColorChangedCallback?.Invoke();

            if (!IsOnlineCoaching)
                //enabling allows to make move without valid validation and without referring to chess moves in future 
                Board.Instance.SetPuzzleCreatorView();
            
            Board.Instance.SelectedPawn = null;

            if (message != null && message.Length > 0)
            {
                if (fromFENUploadPopup)
                {
                    InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                    informationPopup.SetMessage("Error", message, "Okay");
                    // Pressing the button reopens the upload popup with the confirmation skipped.
                    informationPopup.SetCallback( () =>
                    {
                        OnUploadFENClick(true);
                        informationPopup.hidePopup();
                    }, null);
                    informationPopup.showPopup();
                }
                else
                    Toast.Instance.ShowToast(message, 3, Toast.DisplayPosition.Middle);
            }
        }
    }

    public void OnMyWarsClick()
    {
        var popup = PrefabHandler.Instance.getSingleTonPrefabs<MyWarsPopup>(PopupLayer.Instance.Layer2);
        popup.showPopup();
        popup.SetData();
    }

    public void OnTakeAPicClick()
    {
        
    }

    public void OnFullBoardClick()
    {
        Board.Instance.OnFullBoardClick(false);
    }

    public void OnEmptyBoardClick()
    {
        Board.Instance.ClearBoard(true);
    }

    public void ChangeOpponentSoundVolume(float volume)
    {
        gameViewHandler.ChangeOpponentSoundVolume(volume);
    }

    /// <summary>
    /// On success, closing the notice runs the handler's back action; on failure the notice just
    /// closes.
    /// </summary>
    public void OnEditCourseQuestionResponse(EditCourseQuestionResponse editPGNGame)
    {
        var informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        if (editPGNGame.success)
        {
            informationPopup.SetMessage("Success", "Question Updated Successfully.", "Okay");
            informationPopup.PopupCloseCallback = delegate
            {
                gameViewHandler.OnBackButtonClicked();
            };
        }
        else
            informationPopup.SetMessage("Failure", "Could not update the question. Please try again after sometime.\nIf the issue still persists, feel free to contact us at support@chessapp.example", "Okay");
            
        informationPopup.showPopup();
    }

    #region Online Coaching

    /// <summary>
    /// Coaching messages from here on apply only when their coaching id equals CoachingID. Messages
    /// for another session are dropped, as are all of them while CoachingID is -1.
    /// </summary>
    public void OnTakeControl(TakeControl takeControl)
    {
        if (CoachingID == takeControl.coachindID)
            gameViewHandler.OnTakeControl(takeControl);
    }

    /// <summary>
    /// Applies the remote live flag without sending GoLive or a board snapshot.
    /// </summary>
    public void OnGoLive(GoLive goLive)
    {
        if (CoachingID == goLive.coachindID)
            SetLiveCoaching(goLive.isLive, false, false);
    }

    public void OnCoachingTopicChange(CoachingTopicChange topicChange)
    {
        if (CoachingID == topicChange.coachingID)
            gameViewHandler.OnCoachingTopicChange(topicChange.topic);
    }

    public void OnDrawArrow(DrawArrow drawArrow)
    {
        if (CoachingID == drawArrow.coachingID)
            Board.Instance.OnDrawArrow(drawArrow);
    }

    public void OnDeleteArrow(DeleteArrow deleteArrow)
    {
        if (CoachingID == deleteArrow.coachingID)
            Board.Instance.OnDeleteArrow(deleteArrow);
    }

    public void OnSelectedSquares(CoachingSelectedSquares selectedSquares)
    {
        if(CoachingID == selectedSquares.coachingID)
            Board.Instance.SelectSquares(selectedSquares);
    }

    /// <summary>
    /// Forwarded without any coaching id check.
    /// </summary>
    public void OnSelectedSquareChange(Square square = null)
    {
        gameViewHandler.OnSelectedSquareChange(square);
    }

    public void OnFlipBoard(FlipBoard flip)
    {
        if (CoachingID == flip.coachingID)
        {
            // Players are repositioned after the board has flipped.
            Board.Instance.OnFlipBoard(flip);
            gameViewHandler.PositionPlayers();
        }
    }

    public void OnSetupFen(SetupFen setupFen)
    {
        if(CoachingID == setupFen.coachingID)
            Board.Instance.OnSetupFen(setupFen.fen);
    }

    public void OnCoachMute(CoachMute coachMute)
    {
        if(CoachingID == coachMute.coachingID)
            gameViewHandler.OnCoachMute(coachMute.coachID, coachMute.mute);
    }

    public void OnCoachVideoOff(CoachVideoOff videoOff)
    {
        if(CoachingID == videoOff.coachingID)
            gameViewHandler.OnCoachVideoOff(videoOff.coachID, videoOff.isVideoOff);
    }

    public void OnSwitchOffAllVideos(SwitchOffAllStudentsVideo studentsVideo)
    {
        if(CoachingID == studentsVideo.coachingID)
            gameViewHandler.OnSwitchOffAllVideos(studentsVideo.isVideoOff);
    }

    public void OnMuteAllUsers(MuteAllUsers muteAll)
    {
        if(CoachingID == muteAll.coachingID)
            gameViewHandler.OnMuteAllUsers(muteAll.mute);
    }

    public void OnUnmuteUser(UnmuteUser unmuteUser)
    {
        if(CoachingID == unmuteUser.coachingID)
            gameViewHandler.OnUnmuteUser(unmuteUser);
    }

    /// <summary>
    /// The toast is shown only to the coach, and independently of the coaching id check; the
    /// student's name is read through SQLConnection.
    /// </summary>
    public void OnRaiseHand(RaiseHand raiseHand, bool showToast)
    {
        if (showToast && AmIOnlineCoach)
        {
            BasePlayer student = SQLConnection.Instance.GetPlayer(raiseHand.raisedHandUser);
            Toast.Instance.ShowToast(student.name + " has a Question.", 
                3, Toast.DisplayPosition.Bottom);
        }
        
        if(CoachingID == raiseHand.coachingID)
            gameViewHandler.OnRaiseHand(raiseHand);
    }

    /// <summary>
    /// Holds the last coach move accepted by OnMakeCoachMove, set before that move is replayed.
    /// </summary>
    public MakeCoachMove CoachMove { get; set; } = null;
    /// <summary>
    /// Applies only for the coach or when the message asks to update students. The move is replayed
    /// when its selected link is the initial FEN or when the handler manages to select that link.
    /// The move text is split on spaces and field index 7 goes to the board, so it needs at least
    /// eight fields.
    /// </summary>
    public void OnMakeCoachMove(MakeCoachMove coachMove)
    {
        if (CoachingID == coachMove.coachingID)
        {
            if (AmIOnlineCoach || coachMove.updateStudents)
            {
                CoachMove = coachMove;

                if (coachMove.selectedLink.Equals(Board.Instance.InitialFEN) 
                    || gameViewHandler.SelectAMove(coachMove.selectedLink))
                {
                    // For the initial FEN the short-circuit skipped SelectAMove in the condition,
                    // so it is called here and its result is ignored.
                    if(coachMove.selectedLink.Equals(Board.Instance.InitialFEN))
                        gameViewHandler.SelectAMove(coachMove.selectedLink);
                    
                    string[] strArray = coachMove.nextMove.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                    Board.Instance.makeMovePawnRequest(strArray[7], true, true, true);
                }
            }
        }
    }

    public void OnSelectAMove(SelectAMove selectAMove)
    {
        if(CoachingID == selectAMove.coachingID)
            gameViewHandler.SelectAMove(selectAMove.selectedLink);
    }

    public void OnMoveNAG(MoveNAG moveNAG)
    {
        if(CoachingID == moveNAG.coachingID)
            gameViewHandler.OnMoveNAG(moveNAG);
    }
    
    public void OnMoveAnnotation(MoveAnnotation moveAnnotation)
    {
        if(CoachingID == moveAnnotation.coachingID)
            gameViewHandler.OnMoveAnnotation(moveAnnotation);
    }

    public void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove)
    {
        if (CoachingID == deleteCoachMove.coachingID)
            gameViewHandler.OnDeleteCoachMove(deleteCoachMove);
    }

    public void OnPresentBoardState(PresentBoardState boardState)
    {
        if (CoachingID == boardState.coachingID)
        {
            // ControllingCoachID is updated before the handler builds the state, so
            // AmIControllingCoach already reflects the sender's choice during setup.
            ControllingCoachID = boardState.controllingCoachID;
            gameViewHandler.OnPresentBoardSetup(boardState);
        }
    }

    public void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar)
    {
        if(CoachingID == studentPgnSoFar.coachingID)
            gameViewHandler.OnStudentPgnSoFar(studentPgnSoFar);
    }

    public override void OnCompletedGameInfo(CompletedGameInfoResponse completedGame)
    {
        // During online coaching the completed game goes to the handler and the base handling is
        // skipped.
        if (IsOnlineCoaching)
        {
            gameViewHandler.OnCompletedGame(completedGame);
            return;
        }

        base.OnCompletedGameInfo(completedGame);
    }
    #endregion
    
    //This back button is host during a game
    public override void OnBackButtonClicked()
    {
        // The click sound plays before the handler decides what back means for the mode.
        AudioObject.Instance.PlayButtonClick();
        gameViewHandler.OnBackButtonClicked();
    }

    public override void OnExitClick()
    {
        gameViewHandler.OnExitClick();
    }

    /// <summary>
    /// The message says "You have" when the local player ended the session, else uses the coach's
    /// name from the default chat group's members. If the coach is not found the text stays empty
    /// and the line starts with "ended". Both buttons return to scene 3 with the coaching list
    /// popup for this CoachingID.
    /// </summary>
    public void OnCoachingSessionEnd(EndCoachingSession endSession)
    {
        string text = "";
        if (endSession.playerId == PlayerInfo.Instance.playerId)
        {
            text = "You have";
        }
        else
        {
            var chatGroup = SQLConnection.Instance.GetDefaultChatGroup();
            foreach (var player in chatGroup.membersList)
            {
                if (player.playerId == endSession.coachID)
                {
                    text = player.name + " has";
                    break;
                }
            }
        }

        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        popup.SetMessage("Session End", text + " ended the coaching session.", "Close");
        popup.SetCallback(() =>
            {
                Dictionary<string, object> loadData = new Dictionary<string, object>();
                loadData.Add("CoachingListPopup", CoachingID);
                Scene0Controller.SwitchScene(3, loadData);
            }
            , () =>
            {
                Dictionary<string, object> loadData = new Dictionary<string, object>();
                loadData.Add("CoachingListPopup", CoachingID);
                Scene0Controller.SwitchScene(3, loadData);
            });
        popup.showPopup();
    }

    public void OnGameEnd(GameEnd gameEndMessage)
    {
        // Set before the handler and bottom bar update, so it is already true while they run.
        IsGameComplete = true;
        gameViewHandler.OnGameEnd(gameEndMessage, teamGameBG, oneVsOneBG);
        if (GameBottomBar.Instance != null)
            GameBottomBar.Instance.UpdateButtons();
    }

    public override void OnSocketDisconnect()
    {
        // Base disconnect handling runs before the handler's.
        base.OnSocketDisconnect();
        
        gameViewHandler.OnSocketDisconnect();
    }

    public void ShowGameEndPopup()
    {
        gameViewHandler.ShowGameEndPopup();
    }

    public void OnLobbyResponse(LobbyResponse lobbyResponse)
    {
        // Clearing watchBoardID means a later GameStart load no longer marks a board as spectated
        // by that stored id.
        LocalStorageUtils.clearData("watchBoardID");
        LocalStorageUtils.clearData("completedBoardID");

        gameViewHandler.OnLobbyResponse(lobbyResponse);
    }

    public override void OnResume()
    {
        base.OnResume();

        gameViewHandler.OnResume();
    }

    /// <summary>
    /// Removing the stored BoardSetup makes OnPlayerList ignore lists until a new one is stored,
    /// and removing the PlayerList leaves no old list to compare against. The chat panel is
    /// destroyed if one was instantiated.
    /// </summary>
    protected virtual void OnDestroy()
    {
        GlobalData.Instance.RemoveStoredSocketMessage<BoardSetup>();
        GlobalData.Instance.RemoveStoredSocketMessage<PlayerList>();

        if (PrefabHandler.Instance.HasInstantiatedPrefab<GameChattingPanel>())
            Destroy(PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>(null, true));
    }
}
