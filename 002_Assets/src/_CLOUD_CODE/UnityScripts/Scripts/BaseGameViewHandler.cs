/*
 * Base handler for a game-table screen. It builds the board and move-notation views on layers its
 * owner assigns, and routes incoming server messages such as board setup, current state, move
 * responses, time sync, game end and lobby response to the Board singleton and related singletons.
 * Most hooks are empty virtuals for subclasses to override, while this class supplies the shared
 * flow. The tournament info stored by OnTournamentGameInfo drives the tournament properties and
 * lobby routing, and the game-end message stored by OnGameEnd is read later by ShowGameEndPopup.
 * OnBoardSetup stores a BoardSetup in GlobalData that exit, lobby and PGN code read back, and
 * OnDestroy removes it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;
using DG.Tweening;
using System;

public class BaseGameViewHandler
{
	/// <summary>
	/// Parent layers for created prefabs: layer2 receives the board and layer1 the move notations,
	/// so they must be assigned through the setters before CreateBoardView or CreateNotationsView
	/// runs.
	/// </summary>
	protected GameObject layer1, layer2, layer3;
	protected bool oneVsTeam = false;
	protected int computerLevel = 0;
	/// <summary>
	/// topBG's x position places the board in landscape, so TopBG must be set before
	/// CreateBoardView runs in landscape.
	/// </summary>
	protected RectTransform topBG, bottomBG;
	/// <summary>
	/// Read by subclasses; the course handler expects an "AddCourseQuestion" entry here.
	/// </summary>
	protected Dictionary<string, object> sceneLoadData;

	/// <summary>
	/// Null until OnTournamentGameInfo runs, which makes every tournament property report a
	/// non-tournament game.
	/// </summary>
	private TournamentGameInfo tournamentGameInfo;
	/// <summary>
	/// Kept by OnGameEnd so that ShowGameEndPopup, which runs after a delay, can read it.
	/// </summary>
	private GameEnd gameEndMessage;

	public GameObject Layer1 { set { layer1 = value; } }
	public GameObject Layer2 { set { layer2 = value; } }
	public GameObject Layer3 { set { layer3 = value; } }
	public bool OneVsTeam { set { oneVsTeam = value; } }

	public int ComputerLevel { get => computerLevel; set => computerLevel = value; }

    /// <summary>
    /// Info with a tID of 0 or less counts as no tournament, just as null info does.
    /// </summary>
    public bool IsTournament { get => tournamentGameInfo != null && tournamentGameInfo.tID > 0; }
    public bool IsLiveVideoTournament { get => IsTournament && tournamentGameInfo.videoEnabled; } 

    /// <summary>
    /// Outside a tournament these properties fall back to 0, an empty string and false.
    /// </summary>
    public long TournamentID { get => IsTournament ? tournamentGameInfo.tID : 0; }
    public string SelectedTournamentCategory { get => IsTournament ? tournamentGameInfo.categoryName : ""; }
    public bool IsVideoCallTournament { get => IsTournament ? tournamentGameInfo.videoEnabled : false; }

    public RectTransform TopBG { set { topBG = value; } }
	public RectTransform BottomBG { set { bottomBG = value; } }

	public virtual Dictionary<string, object> SceneLoadData { set => sceneLoadData = value; }

	public virtual void UpdateAllPlayersVolume(float volume) { }

	/// <summary>
	/// The base returns null, so callers must handle null when a subclass does not override this.
	/// </summary>
	public virtual List<CourseAnswerVariation> GetCorrectAnswerList()
	{
		return null;
	}

	public virtual void BoardIsReady() { }

	/// <summary>
	/// By default the team background is shown and the individual one hidden.
	/// </summary>
	public virtual void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
	{
		teamGameBG.SetActive(true);
		individualGameBG.SetActive(false);
	}

	/// <summary>
	/// A board prefab is created only if none exists, so repeated calls, such as the one in
	/// OnGameEnd's delayed callback, reuse and reposition the existing Board. Landscape uses
	/// topBG's x and a fixed y of 90, and portrait sets only y to TOP_END - 410.
	/// </summary>
	public virtual void CreateBoardView()
	{
		if (Board.Instance == null)
		{
			PrefabHandler.Instance.getNewPrefab<Board>(layer2.transform);
		}
		if (GlobalData.Instance.IsLandscape)
		{
			Board.Instance.SetBoardPosition(topBG.localPosition.x, 90f);
		}
		else
		{
			Board.Instance.SetBoardY(GameConstants.TOP_END - 410);
		}
	}

	/// <summary>
	/// Creates the notation prefab only once; later calls keep the existing instance.
	/// </summary>
	public virtual void CreateNotationsView()
	{
		if (MovesNotation.Instance == null)
		{
			PrefabHandler.Instance.getNewPrefab<MovesNotation>(layer1.transform);
		}
	}

    public virtual void CreatePlayers() { }

    public virtual void CreateOtherPeripherals() { }

    public virtual void ClearMoveNotations()
	{
		if (MovesNotation.Instance != null)
		{
			MovesNotation.Instance.ClearAllMoves();
		}
	}

    /// <summary>
    /// Loads the PGN into the team chat with the last node selected and opens its analysis view; it
    /// does nothing when no TeamGameChat exists.
    /// </summary>
    public virtual void OnPGNData(PGNLinkData pgnData)
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.SetPGNData(pgnData, PGNHolder.SelectionType.SelectLast);
            TeamGameChat.Instance.ShowAnalyzeView();
        }
    }

    public void DeleteAllMoves()
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.DeleteAllMoves();
        }
    }

    public virtual void AppendMoveNotation(List<string[]> moveList)
	{
		if (MovesNotation.Instance != null)
		{
			MovesNotation.Instance.AppendMove(moveList);
		}
	}

    public virtual void AppendCourseQuestion(long fileID) { }

    public virtual void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response) { }

    public virtual void HandleChatGroup(ChatGroup chatGroup) { }

    public void AddAnalysisMove(List<string[]> moveList)
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.AddAnalysisMove(moveList);
        }
    }

    public virtual bool SelectAMove(string moveFen) { return false; }

    public virtual void OnMoveNAG(MoveNAG moveNAG) { }
    public virtual void OnMoveAnnotation(MoveAnnotation moveAnnotation) { }
    public virtual void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove) { }

    /// <summary>
    /// Returns an empty string rather than null when no TeamGameChat exists.
    /// </summary>
    public virtual string GetPGNMoveListString(bool onlyVisitedNodes, bool getCompressedString)
    {
        if (TeamGameChat.Instance != null)
        {
            return TeamGameChat.Instance.GetPGNMoveListString(onlyVisitedNodes, getCompressedString);
        }
        return "";
    }

    public virtual string GetCoachingSelectedLink()
    {
        if (TeamGameChat.Instance != null)
        {
            return TeamGameChat.Instance.GetCoachingSelectedLink();
        }
        return "";
    }

    public virtual void OnPresentBoardSetup(PresentBoardState boardState) { }

    public virtual void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar) { }

    public virtual void OnCoachingTopicChange(string title) { }

    /// <summary>
    /// The players are repositioned after the flip so that their views follow the new board
    /// orientation; Board.Instance must already exist.
    /// </summary>
    public void OnFlipBoardClick()
    {
        Board.Instance.FlipBoard();
        PositionPlayers();
    }

    public virtual void OnCoachMute(long coachID, bool mute) { }

    public virtual void OnCoachVideoOff(long coachID, bool videoOff) { }
    public virtual void OnSwitchOffAllVideos(bool switchOffVideo) { }

    public virtual void OnMuteAllUsers(bool muteAll) { }
    public virtual void OnUnmuteUser(UnmuteUser unmuteUser) { }
    public virtual void OnRaiseHand(RaiseHand raiseHand) { }

    public void SetBoardWithWhite()
    {
        Board.Instance.SetBoardWithWhite();
        PositionPlayers();
    }

    public virtual void PositionPlayers() { }

    /// <summary>
    /// The BoardSetup is stored before the board is set up because OnExitClick, sendLobbyRequest
    /// and OnGameEnd later read it back from GlobalData.
    /// </summary>
    public void OnBoardSetup(BoardSetup boardSetup)
    {
        GlobalData.Instance.StoreSocketMessage(boardSetup);
        Board.Instance.SetupInitialBoard(boardSetup.initialFen, boardSetup.isMyColorWhite, boardSetup.gameTime);
        PopupLayer.Instance.HideBusyCursor(0L);
    }

    /// <summary>
    /// For a tournament, opponentVolume is seeded to 1.0 only when no stored entry exists, so a
    /// volume the user saved earlier is kept.
    /// </summary>
    public virtual void OnTournamentGameInfo(TournamentGameInfo tournamentGameInfo)
    {
        this.tournamentGameInfo = tournamentGameInfo;

        if (this.IsTournament && !LocalStorageUtils.hasEntry("opponentVolume"))
        {
            LocalStorageUtils.storeLocally("opponentVolume", 1.0f);
        }
    }

    public virtual void OnPlayerList(PlayerList playerList) { }

    public virtual void OnPuzzleParticipants(PuzzleParticipants participants) { }

    public virtual void OnNewPuzzleSubmission(NewPuzzleSubmission puzzleSubmission) { }
    
    public virtual void ShowPuzzleParticipantsPopup() { }

    public virtual void OnTopRightMenuClick() { }

    public virtual void OnSelectedSquareChange(Square square) { }

    public virtual void OnTakeControl(TakeControl takeControl) { }

	/// <summary>
	/// Restores a game in progress: it sets the timers, then replays the moves with the recording
	/// and spectator flags cleared, then restores the spectator flag from GameTableController and
	/// calls the recording hook.
	/// </summary>
	public void OnCurrentBoardState(CurrentBoardState currentBoard)
	{
        Board.Instance.SetCurrentTimer(currentBoard.whiteTimeRemaining, currentBoard.blackTimeRemaining);
        Board.Instance.IsRecording = false;
        Board.Instance.IsSpectator = false;

        // An empty move list or "na" in any letter case means no moves were played, so a fresh
        // game is started.
        if ("".Equals(currentBoard.moveList) || String.Compare("na", currentBoard.moveList, true) == 0)
        {
            Board.Instance.StartTheGame();
        }
        else
        {
            // Moves are split on single spaces and replayed in order, and only the last call gets
            // true as its third argument; for "e4 e5 Nf3" that gives three calls, with only the
            // third flagged.
            string[] moveList = currentBoard.moveList.Split(' ');
            int count = moveList.Length;

            for (int i = 0; i < count; i++)
            {
                Board.Instance.MovePawnResponse(moveList[i], false, i == count - 1);
            }
        }
        Board.Instance.IsSpectator = GameTableController.Instance.IsSpectator;
        this.enableRecordingAfterMove();
    }

	public void OnMakeMoveResponse(MakeMoveResponse makeMove)
	{
        // The server rejected the move, so a player join for the current board is sent and the
        // rest of the handler is skipped.
        if ("INVALID".Equals(makeMove.moveName))
        {
            BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
            return;
        }

        // The pending pre-move is captured before StopMoveList and the server move run, then
        // replayed through MouseDown and PointerClick, but only if the pawn still has a square and
        // a target square was set.
        SinglePawn prePawn = Board.Instance.PreMovePawn;
        Square endSquare = Board.Instance.PreMoveEndSquare;

        Board.Instance.StopMoveList();
        Board.Instance.IsRecording = false;
        Board.Instance.IsSpectator = false;
        Board.Instance.MovePawnResponse(makeMove.moveName, true, true);
        Board.Instance.SetCurrentTimer(makeMove.whiteTimeRemaining, makeMove.blackTimeRemaining);
        Board.Instance.IsSpectator = GameTableController.Instance.IsSpectator;

        if (prePawn != null && prePawn.MySquare != null && endSquare != null)
        {
            prePawn.MouseDown();
            endSquare.PointerClick();
        }
        this.enableRecordingAfterMove();
	}
	/// <summary>
	/// The timers are taken only when the side to move matches the local board; on a mismatch a
	/// player join is sent for the board instead.
	/// </summary>
	public void OnTimeSync(TimeSync timeSync)
	{
		if ((timeSync.isWhiteToPlay && Board.Instance.IsWhiteToPlay) || (!timeSync.isWhiteToPlay && !Board.Instance.IsWhiteToPlay))
		{
            Board.Instance.SetCurrentTimer(timeSync.whiteTimeRemaining, timeSync.blackTimeRemaining);
        }
		else
		{
			BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
		}
	}

    public virtual void OnValidatePuzzleMoveResponse(ValidatePuzzleMoveResponse moveResponse) { }

    public virtual void OnTryingCourseAnswerResponse(TryingCourseAnswerResponse moveResponse) { }

    /// <summary>
    /// The base reports -1, meaning no file is being solved.
    /// </summary>
    public virtual long CurrentlySolvingFileID {
        get { return -1; }
    }

    public virtual MessageDataConstants.CourseQuestionType GetCourseQuestionType
    {
        get { return MessageDataConstants.CourseQuestionType.None; }
    }

    /// <summary>
    /// Called at the end of OnCurrentBoardState and OnMakeMoveResponse after the spectator flag is
    /// restored; it is empty in the base.
    /// </summary>
    protected virtual void enableRecordingAfterMove()
    {   
    }

    /// <summary>
    /// Each entry is passed to OnGameChat in list order, and the base OnGameChat ignores it.
    /// </summary>
    public void OnGameChatList(GameChatList chatList)
    {
        int count = chatList.chatList.Count;
        for (int i = 0; i < count; i++)
        {
            this.OnGameChat(chatList.chatList[i]);
        }
    }

    public virtual void OnGameChat(GameChat gameChat) { }

    /// <summary>
    /// Puzzle and course chat lists both go through OnDiscussionChat one entry at a time.
    /// </summary>
    public virtual void OnPuzzleChatList(PuzzleChatList chatList)
    {
        int count = chatList.chatList.Count;
        for (int i = 0; i < count; i++)
        {
            this.OnDiscussionChat(chatList.chatList[i]);
        }
    }

    public virtual void OnCourseChatList(CourseChatList chatList)
    {
        int count = chatList.chatList.Count;
        for (int i = 0; i < count; i++)
        {
            this.OnDiscussionChat(chatList.chatList[i]);
        }
    }

    public virtual void OnDiscussionChat(BaseDiscussionChat discussionChat) { }

    public virtual void RequestPuzzleDiscussionEnd() { }

    public virtual void UpdateGameChatNotification()
    {
        if (GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.UpdateGameChatNotification();
        }
    }

    public virtual void OnChatVoteResponse(ChatVoteResponse voteResponse) { }

    public virtual void RecordMove(List<string[]> recordList) { }
    public virtual void AutoCallRemoveLastMove() { }
    public virtual void AutoStopMovePlay() { }
    public virtual void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove) { }

	/// <summary>
	/// The message is tagged with the current board ID and the given team ID before it is sent.
	/// </summary>
	public virtual void OnSendGameChat(string message, long chatTeamID)
	{
        SendGameChat gameChat = new SendGameChat();
        gameChat.boardId = GameTableController.Instance.BoardID;
        gameChat.chatMessage = message;
        gameChat.teamId = chatTeamID;
        MessageHandler.Instance.SendMessage(gameChat);
    }

    public virtual void ChangeOpponentSoundVolume(float volume) { }

    public virtual void OnCompletedGame(CompletedGameInfoResponse completedGame) { }

    public virtual List<long> CoachingMembersList { get => null; }

    public virtual void OnBackButtonClicked()
    {
        BaseController.Instance.ShowMenuPopUp();
    }

    /// <summary>
    /// The board is marked complete at once, and one second later the popup is shown and the views
    /// are rebuilt. The create calls reuse any board or notation instance that already exists.
    /// </summary>
    public virtual void OnGameEnd(GameEnd gameEndMessage, GameObject teamGameBG, GameObject individualGameBG)
    {
        this.gameEndMessage = gameEndMessage;
        Board.Instance.GameComplete(gameEndMessage);

        Scene0Controller.Instance.CallAfterDelay(1f, delegate
        {
            this.ShowGameEndPopup();
            this.CreateBackground(teamGameBG, individualGameBG);
            this.CreateBoardView();
            this.CreateNotationsView();
            this.CreateOtherPeripherals();
            this.PositionPlayers();

            // The PGN is built only when GameData holds none; OnLobbyResponse clears it. It draws
            // on the stored BoardSetup and PlayerList, the tournament info, the board's moves and
            // the move times, and it marks nodes NotVisited for online coaching and
            // VisitedForCoaches otherwise.
            if (GameData.Instance.CurrentPGN == null)
            {
                PGNLinkData pgnLinkData = new PGNLinkData();
                pgnLinkData.CreatePGNLinkData(GameTableController.Instance.GameType, GlobalData.Instance.GetStoredSocketMessage<BoardSetup>(), tournamentGameInfo,
                                              GlobalData.Instance.GetStoredSocketMessage<PlayerList>(), gameEndMessage, Board.Instance.MoveList, gameEndMessage.moveTimeList,
                                              GameTableController.Instance.IsOnlineCoaching ? PGNLinkData.NodeVisitState.NotVisited : PGNLinkData.NodeVisitState.VisitedForCoaches);
                GameData.Instance.CurrentPGN = pgnLinkData;
            }
            GameTableController.Instance.OnPGNData(GameData.Instance.CurrentPGN);
        });
    }

    /// <summary>
    /// Does nothing until OnGameEnd has stored a message. A winState of 2 or a spectator gets
    /// DrawPopup, a winnerId equal to MyTeamID gets WinnerPopup, and every other case gets
    /// LosePopup, centred on PopupLayer's Layer2.
    /// </summary>
    public void ShowGameEndPopup()
    {
        if (gameEndMessage != null)
        {
            BaseGameEndPopup gameEndPopup;
            if (gameEndMessage.winState == 2 || GameTableController.Instance.IsSpectator)
            {
                gameEndPopup = PrefabHandler.Instance.getNewPrefab<DrawPopup>(PopupLayer.Instance.Layer2);
            }
            else if (gameEndMessage.winnerId == GameTableController.Instance.MyTeamID)
            {
                gameEndPopup = PrefabHandler.Instance.getNewPrefab<WinnerPopup>(PopupLayer.Instance.Layer2);
            }
            else
            {
                gameEndPopup = PrefabHandler.Instance.getNewPrefab<LosePopup>(PopupLayer.Instance.Layer2);
            }

            gameEndPopup.SetData(gameEndMessage);
            gameEndPopup.SlidePopup(BasePopup.LocationType.Center);
            gameEndPopup.showPopup();
        }
    }

    /// <summary>
    /// Does nothing without a stored BoardSetup. The checks run in order: a completed game, then
    /// spectating, then gameSubVariation 5 (a server lobby request), and otherwise the
    /// ConfirmBeforeLogout hook, which is empty in the base.
    /// </summary>
    public virtual void OnExitClick()
    {
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        if (boardSetup != null)
        {
            if (GameTableController.Instance.IsGameComplete)
            {
                // A successful LobbyResponse is built locally and routed through
                // GameTableController instead of waiting for the server.
                LobbyResponse lobbyResponse = new LobbyResponse();
                lobbyResponse.success = true;
                GameTableController.Instance.OnLobbyResponse(lobbyResponse);
                LocalStorageUtils.clearData("completedBoardID");
            }
            else if (GameTableController.Instance.IsSpectator)
            {
                // The spectator first stops watching this board and forgets the stored watch ID,
                // then leaves through the same local lobby response.
                UnwatchWar unWatchWar = new UnwatchWar();
                unWatchWar.boardId = GameTableController.Instance.BoardID;
                MessageHandler.Instance.SendMessage(unWatchWar);
                LocalStorageUtils.clearData("watchBoardID");

                LobbyResponse lobbyResponse = new LobbyResponse();
                lobbyResponse.success = true;
                GameTableController.Instance.OnLobbyResponse(lobbyResponse);
            }
            else if (boardSetup.gameSubVariation == 5)
            {
                this.sendLobbyRequest();
            }
            else
            {
                this.ConfirmBeforeLogout();
            }
        }
    }

    /// <summary>
    /// Sends the stored board's ID; with no BoardSetup nothing is sent.
    /// </summary>
    protected void sendLobbyRequest()
    {
        BoardSetup boardSetup = GlobalData.Instance.GetStoredSocketMessage<BoardSetup>();
        if (boardSetup != null)
        {
            LobbyRequest lobbyRequest = new LobbyRequest();
            lobbyRequest.boardId = boardSetup.boardId;
            MessageHandler.Instance.SendMessage(lobbyRequest);
        }
    }

	/// <summary>
	/// On success, a game with tournament info returns to the tournament lobby by tID. Otherwise
	/// scene 3 is opened with an "OpenWarZone" list chosen in order: spectator, then completed
	/// game, then running games. A failure goes to the ToLobbyError hook.
	/// </summary>
	public void OnLobbyResponse(LobbyResponse lobbyResponse)
	{
		if (lobbyResponse.success)
		{
			if (this.tournamentGameInfo != null)
			{
                BaseController.Instance.SendTournamentLobbyRequest(this.tournamentGameInfo.tID);
            }
			else
			{
                Dictionary<string, object> loadData = new Dictionary<string, object>();

                if (GameTableController.Instance.IsSpectator)
                {
                    loadData.Add("OpenWarZone", MessageDataConstants.WarsListType.OtherRunningWars);
                }
                else if (GameTableController.Instance.IsGameComplete)
                {
                    loadData.Add("OpenWarZone", MessageDataConstants.WarsListType.MyWarsHistory);
                }
                else
                {
                    loadData.Add("OpenWarZone", MessageDataConstants.WarsListType.MyRunningWars);
                }

                Scene0Controller.SwitchScene(3, loadData);
            }
            // Clearing the PGN makes the next OnGameEnd build a fresh one.
            GameData.Instance.CurrentPGN = null;
        }
        else
        {
            this.ToLobbyError();
        }
	}

	protected virtual void ConfirmBeforeLogout()
	{
	}

	protected virtual void ToLobbyError()
	{
	}

    public virtual void OnSocketDisconnect()
    {
    }

    public void OnResume()
    {
        Board.Instance.OnResume();
    }

    /// <summary>
    /// Removes the stored BoardSetup and PlayerList so that the next game does not read stale
    /// messages.
    /// </summary>
    protected virtual void OnDestroy()
    {
        GlobalData.Instance.RemoveStoredSocketMessage<BoardSetup>();
        GlobalData.Instance.RemoveStoredSocketMessage<PlayerList>();
    }
}
