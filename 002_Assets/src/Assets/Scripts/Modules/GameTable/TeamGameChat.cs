/*
 * Keeps one reachable instance of a panel under the game table that lays out and switches between
 * its child views: chat box, text entry, move recorder, participants, PGN holder, theory panel,
 * members panel and question batches. Each mode method first calls hideAll and then turns on only
 * the views for that mode. Most incoming messages are passed on to a single child, and the PGN
 * calls are dropped while the PGN holder is inactive. SetPanelSize works out every child's size
 * from the table's bottom background, so it must run again after the question batch bar is shown.
 * The rating calculation stored by the solution updates is later passed to the participants views.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class TeamGameChat : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the component wakes and
    /// after it is destroyed.
    /// </summary>
    private static TeamGameChat instance;

    [SerializeField] private MoveRecorder moveRecorder;
    [SerializeField] private ChatBox chatBox;
    [SerializeField] private TextEnter textEnter;
    [SerializeField] private ParticipantsPanel participantsPanel;
    [SerializeField] private PGNHolder pgnHolder;
    [SerializeField] private TheoryPanel theoryPanel;
    [SerializeField] private CoachingMembersPanel membersPanel;
    [SerializeField] private QuestionBatchesView questionBatch;

    /// <summary>
    /// Null until UpdatePuzzleSolutions or UpdateCourseSolutions runs; the participants views pass
    /// it on as it stands.
    /// </summary>
    private PuzzleRatingCalculation puzzleRatingCalculation;
    private ChatGroup selectedBatch;
    /// <summary>
    /// Holds the theory panel's top offset from the first layout with question batches, so later
    /// calls subtract the bar height from that base instead of stacking. With a base of -10 and a
    /// 60 high bar, every call gives -70 rather than -70, then -130.
    /// </summary>
    private float? theoryPanelBaseTop;

    public static TeamGameChat Instance {
        get {
            return instance;
        }
    }
    /// <summary>
    /// The order matters: the singleton is set first, then the layout is done, which needs
    /// GameTableController.Instance, then hideAll leaves every child off until a mode method picks
    /// a view.
    /// </summary>
    private void Awake() {
        instance = this;
        textEnter.IsOpponentsChat = false;
        SetPanelSize();
        hideAll();
    }
    private void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// Must be assigned before Start runs, or it is never invoked.
    /// </summary>
    public CommonUtils.GenericCallback OnStartCallback {
        get; set;
    }
    private void Start() {
        OnStartCallback?.Invoke();
    }
    /// <summary>
    /// A height of zero or less falls back to the bottom background height minus 20. For example, a
    /// 1000 by 600 background gives 1000 by 580, or 380 for a finished tournament game in
    /// landscape. With 580 the centre sits at BOTTOM_END + 300, so the bottom edge ends 10 above
    /// BOTTOM_END.
    /// </summary>
    public void SetPanelSize(float height = 0) {
        RectTransform bottomBg = GameTableController.Instance.BottomBG;
        Vector2 size = new Vector2(bottomBg.sizeDelta.x, (height > 0? height : bottomBg.sizeDelta.y - 20));
        Vector2 pos = bottomBg.localPosition;
        if (GameTableController.Instance.IsTournament && GameTableController.Instance.IsGameComplete) {
            size.y -= (GlobalData.Instance.IsLandscape? 200: 90);
        }
        pos.y = GameConstants.BOTTOM_END + (size.y * 0.5f) + 10;
        ViewUtils.SetSize(transform, size);
        transform.localPosition = pos;

        // By default the chat box leaves 7 units at the top and 90 at the bottom, and -1 is passed
        // to chatBox.SetSize when the coaching layout is not used.
        float topHeight = 7;
        float bottomHeight = 90;
        float textBarHeight = -1;
        float pgnWidth = size.x, pgnHeight = size.y;
        float pgnX = 0, pgnY = 0;
        float coachesHeight = size.y, coachesY = 0;
        float membersHeight = size.y;
        // In coaching the PGN holder is narrowed by 260 and moved right by 125, which puts its
        // right edge 5 from the panel's edge and leaves 255 on the left. In landscape the height
        // is split in two halves with a 5 gap each: 580 gives 285 for the members panel at the top
        // and 285 for the PGN holder at the bottom.
        if (GameTableController.Instance.IsOnlineCoaching) {
            bottomHeight = 7;
            textBarHeight = 250;
            pgnWidth = size.x - 250 - 10;
            pgnX = 125;
            textEnter.SetPlaceHolder("Chat");
            textEnter.SetRightEdgeValue(size.x - 250 - 5);
            pgnHolder.gameObject.SetActive(true);
            if (GlobalData.Instance.IsLandscape) {
                coachesHeight = (size.y * 0.5f) - 5;
                coachesY = GameConstants.TOP_END - (coachesHeight * 0.5f);
                pgnHeight = (size.y * 0.5f) - 5;
                pgnY = GameConstants.BOTTOM_END + (pgnHeight * 0.5f);
                topHeight += coachesHeight;
            }
        }
        else if (questionBatch.gameObject.activeSelf) {
            float questionHeight = questionBatch.transform.GetComponent<RectTransform>().sizeDelta.y;
            topHeight += questionHeight;
            RectTransform recordBoardTransform = (RectTransform)theoryPanel.transform;
            if (theoryPanelBaseTop == null) {
                theoryPanelBaseTop = recordBoardTransform.offsetMax.y;
            }
            recordBoardTransform.offsetMax = new Vector2(recordBoardTransform.offsetMax.x, theoryPanelBaseTop.Value - questionHeight);
            membersHeight -= questionHeight;
        }

        // The height is what is left after the top and bottom margins, and the centre moves by
        // half their difference. With 580, 90 and 7 this gives a height of 483 at y = 41.5.
        ViewUtils.SetSize(chatBox.transform, size.x, size.y - bottomHeight - topHeight);
        chatBox.transform.localPosition = new Vector3(0, (bottomHeight - topHeight) * 0.5f);

        chatBox.SetSize(size.x, textBarHeight);
        ViewUtils.SetSize(pgnHolder.transform, pgnWidth, pgnHeight);
        ViewUtils.SetPosition(pgnHolder.transform, pgnX, pgnY);
        ViewUtils.SetSize(membersPanel.transform, size.x, coachesHeight);
        ViewUtils.SetPosition(membersPanel.transform, 0, coachesY);

        // The y offset keeps the participants panel's bottom level with the panel's bottom. A 60
        // high bar gives a height of 520 at y = -30.
        participantsPanel.SetSize(new Vector2(size.x, membersHeight));
        ViewUtils.SetYPos(participantsPanel.transform, (membersHeight - size.y) * 0.5f);
        membersPanel.SetPanelSize(size.x);
    }

    public bool DisablePGNHolder {
        set {
            pgnHolder.DisablePGNHolder = value;
        }
    }

    public bool HidePGNBottomRow {
        set {
            pgnHolder.HidePGNBottomRow = value;
        }
    }

    public void RecordMove(List<string[]> recordList) {
        participantsPanel.CloseFromOutside();
        moveRecorder.RecordMove(recordList);
    }
    /// <summary>
    /// Only the first active view in this order gets the stop: move recorder, then participants
    /// panel, then chat box.
    /// </summary>
    public void AutoStopMovePlay() {
        if (moveRecorder.gameObject.activeSelf) {
            moveRecorder.OnStopClick();
        }
        else if (participantsPanel.gameObject.activeSelf) {
            participantsPanel.AutoStopMovePlay();
        }
        else {
            chatBox.AutoStopMovePlay();
        }
    }
    public void ReceivedGameChat(GameChat gameChat) {
        // A chat of type 7 closes the move recorder before the chat box handles the message.
        if (gameChat.chatType == 7) {
            moveRecorder.OnCloseClick();
        }
        chatBox.ReceivedGameChat(gameChat);
    }
    public void DisableAllSuggestions() {
        chatBox.DisableAllSuggestions();
    }
    public void ReceivedDiscussionChat(BaseDiscussionChat discussionChat, bool isWhiteMove) {
        chatBox.ReceivedDiscussionChat(discussionChat, isWhiteMove);
    }

    /// <summary>
    /// The rating calculation is stored before any participants view can open. The arrow button is
    /// removed only after the text entry has been turned on.
    /// </summary>
    public void UpdatePuzzleSolutions(List<SubmittedPuzzleVariation> puzzleSolutions, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);
        this.puzzleRatingCalculation = ratingCalculation;
        chatBox.UpdatePuzzleSolutions(puzzleSolutions, isWhiteMove);
        textEnter.RemoveArrowButton();
    }

    public void SetCourseTheoryView(CourseQuestion courseQuestion, CommonUtils.GenericCallback prevClickCallback, CommonUtils.GenericCallback nextClickCallback) {
        hideAll();
        theoryPanel.gameObject.SetActive(true);
        theoryPanel.SetData(courseQuestion, prevClickCallback, nextClickCallback);
    }
    public void UpdateCourseSolutions(List<SubmittedCourseAnswer> courseAnswers, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);
        this.puzzleRatingCalculation = ratingCalculation;
        chatBox.UpdateCourseSolutions(courseAnswers, isWhiteMove);
        textEnter.RemoveArrowButton();
    }
    /// <summary>
    /// A non-empty list shows the bar and then lays out again, because SetPanelSize reads whether
    /// the bar is active. An empty list only hides the bar and does not call SetPanelSize.
    /// </summary>
    public void UpdateDiscussCourseBatches(List<ChatGroup> assignedBatchList, bool setSizeForTheoryQuestion, CommonUtils.GenericCallbackWithData onBatchChangeCallback) {
        if (assignedBatchList.Count > 0) {
            questionBatch.gameObject.SetActive(true);
            questionBatch.SetBatchList(assignedBatchList, onBatchChangeCallback);
            SetPanelSize();
        }
        else {
            questionBatch.gameObject.SetActive(false);
        }
        // Runs after any SetPanelSize above, so its size and position replace the ones that call
        // set.
        if (setSizeForTheoryQuestion) {
            setSizeForCourseQuestion();
        }
    }

    public void OnBatchChange(ChatGroup currBatch) {
        selectedBatch = currBatch;
        questionBatch.SetSelectedBatch(currBatch);
        if (participantsPanel.gameObject.activeSelf) {
            participantsPanel.RefreshCourseParticipants(selectedBatch);
        }
    }

    /// <summary>
    /// Both members sub-panels are toggled with false at setup. The public toggles below pass true.
    /// </summary>
    public void SetForOnlineCoaching(List<long> coachList, List<long>  studentsList) {
        hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);
        membersPanel.gameObject.SetActive(true);
        pgnHolder.gameObject.SetActive(true);
        membersPanel.SetData(coachList, studentsList);
        membersPanel.ToggleCoachesPanel(false);
        membersPanel.ToggleMembersPanel(false);
    }
    public void SetTeamGameView() {
        hideAll();
        chatBox.gameObject.SetActive(true);
        textEnter.gameObject.SetActive(true);
    }
    public void OnRaiseHand(RaiseHand raiseHand) {
        membersPanel.OnRaiseHand(raiseHand);
    }
    public void OnCoachMute(long coachID, bool mute) {
        membersPanel.OnCoachMute(coachID, mute);
    }
    public void OnCoachVideoOff(long coachID, bool videoOff) {
        membersPanel.OnCoachVideoOff(coachID, videoOff);
    }
    public void OnSwitchOffAllVideos(bool switchOffVideo, bool changeOnlyIcon) {
        membersPanel.OnSwitchOffAllVideos(switchOffVideo, changeOnlyIcon);
    }
    public void OnMuteAllUsers(bool muteAll) {
        membersPanel.OnMuteAllUsers(muteAll);
    }
    public void OnAllCoachUnmuteAndVideoOn() {
        membersPanel.OnAllCoachUnmuteAndVideoOn();
    }
    public void OnUnmuteUser(UnmuteUser unmuteUser) {
        membersPanel.OnUnmuteUser(unmuteUser);
    }
    public bool IsHandRaisedUser(long playerID) {
        return membersPanel.IsHandRaisedUser(playerID);
    }
    public void UpdateAllStudentsVolume(float volume) {
        membersPanel.UpdateAllStudentsVolume(volume);
    }

    public void ToggleMembersPanel() {
        membersPanel.ToggleMembersPanel(true);
    }

    public void ToggleCoachesPanel() {
        membersPanel.ToggleCoachesPanel(true);
    }

    /// <summary>
    /// Hides the board and sizes the panel to 80% of the screen width in landscape or 95% in
    /// portrait, and to 90% of the height. In landscape y is 0. In portrait y is BOTTOM_END plus
    /// 52% of the height, so a height of 1000 gives BOTTOM_END + 520.
    /// </summary>
    private void setSizeForCourseQuestion() {
        Board.Instance.gameObject.SetActive(false);
        GameTableController.Instance.SetSingleFullScreenBG();
        float width = GameConstants.TOTAL_SCREEN_WIDTH * (GlobalData.Instance.IsLandscape? 0.8f : 0.95f);
        float height = GameConstants.TOTAL_SCREEN_HEIGHT *0.9f;
        ((RectTransform)transform).sizeDelta = new Vector2(width, height);
        float pos = GlobalData.Instance.IsLandscape?0: GameConstants.BOTTOM_END + (height * 0.52f);
        transform.localPosition = new Vector3(0, pos, 0);
    }
    public void ReceivedChatVoteResponse(ChatVoteResponse voteResponse) {
        chatBox.ReceivedVote(voteResponse);
    }

    public void TeamPlayersUpdated() {
        chatBox.TeamPlayersUpdated();
    }
    public void UpdateGameChatNotification() {
        textEnter.UpdateGameChatNotification();
    }
    public void DisableChat() {
        textEnter.DisableChat();
    }
    /// <summary>
    /// Opens on top of the current view without hideAll. It uses the rating calculation stored by
    /// the last solution update, which is null if none has run.
    /// </summary>
    public void ShowPuzzleParticipantsView(SubmittedPuzzleVariation puzzleVariation, bool isWhiteMove) {
        participantsPanel.gameObject.SetActive(true);
        participantsPanel.UpdatePuzzleParticipants(puzzleVariation, isWhiteMove, puzzleRatingCalculation);
    }
    public void ShowCourseParticipantsView(SubmittedCourseAnswer courseAnswer, bool isWhiteMove) {
        participantsPanel.gameObject.SetActive(true);
        // The batch comes from the question batch view's own selection, not from the selectedBatch
        // field.
        participantsPanel.UpdateCourseParticipants(courseAnswer, questionBatch.SelectedBatch, isWhiteMove, puzzleRatingCalculation);
    }

    public void SetPGNData(PGNLinkData data, PGNHolder.SelectionType selection= PGNHolder.SelectionType.SelectLast) {
        pgnHolder.SetPGNData(data, selection);
    }
    /// <summary>
    /// This and the PGN calls below do nothing while the PGN holder is inactive. The methods that
    /// return values give false or "" in that case.
    /// </summary>
    public void AddAnalysisMove(List<string[]> moveList) {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.AddAnalysisMove(moveList);
        }
    }
    public bool SelectAMove(string moveFen) {
        return pgnHolder.gameObject.activeSelf ? pgnHolder.SelectNotation(moveFen, false) : false;
    }
    public void AddMoveNAG(string moveNAG) {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.AddPgnNAG(moveNAG);
        }
    }
    public void OnMoveAnnotation(MoveAnnotation moveAnnotation) {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.OnMoveAnnotation(moveAnnotation);
        }
    }
    public void OnDeleteCoachMove(DeleteCoachMove deleteCoachMove) {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.DeleteVariation(deleteCoachMove.deleteFullVariation, deleteCoachMove.selectedLink);
        }
    }
    /// <summary>
    /// Calls DeleteVariation for the full variation with an empty link.
    /// </summary>
    public void DeleteAllMoves() {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.DeleteVariation(true, "");
        }
    }
    public string GetPGNMoveListString(bool onlyVisitedNodes, bool getCompressedString) {
        if (pgnHolder.gameObject.activeSelf) {
            return pgnHolder.GetPGNMoveListString(onlyVisitedNodes, getCompressedString);
        }
        return "";
    }
    public string GetCoachingSelectedLink() {
        if (pgnHolder.gameObject.activeSelf) {
            return pgnHolder.CoachingSelectedLink;
        }
        return "";
    }
    public void UpdateMovePGNs(string initialFEN, string coachPgn, string studentsPgn, string linkID) {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.UpdateMovePGNs(initialFEN, coachPgn, studentsPgn, linkID);
        }
    }
    public void OnStudentPgnSoFar(StudentPgnSoFar studentPgnSoFar) {
        if (pgnHolder.gameObject.activeSelf) {
            pgnHolder.OnStudentPgnSoFar(studentPgnSoFar);
        }
    }
    /// <summary>
    /// Unlike the methods above, these getters read the PGN holder even when it is inactive.
    /// </summary>
    public bool HasSelectedAboveFirstMove {
        get {
            return pgnHolder.HasSelectedAboveFirstMove;
        }
    }
    public bool HasAnalysisMove {
        get {
            return pgnHolder.HasAnalysisMove;
        }
    }
    /// <summary>
    /// Turns off the move notation singleton if one exists and closes the move recorder, then
    /// leaves only the PGN holder visible.
    /// </summary>
    public void ShowAnalyzeView() {
        if (MovesNotation.Instance != null) {
            MovesNotation.Instance.gameObject.SetActive(false);
        }
        moveRecorder.OnCloseClick();
        hideAll();
        pgnHolder.gameObject.SetActive(true);
    }
    /// <summary>
    /// Checks membersPanel for null as well as for being active before passing the disconnect on.
    /// </summary>
    public void OnSocketDisconnect() {
        if (membersPanel != null && membersPanel.gameObject.activeSelf) {
            membersPanel.OnSocketDisconnect();
        }
    }
    /// <summary>
    /// Turns off all eight child views. It does not clear the stored rating calculation, the
    /// selected batch or the cached theory offset.
    /// </summary>
    private void hideAll() {
        moveRecorder.gameObject.SetActive(false);
        chatBox.gameObject.SetActive(false);
        textEnter.gameObject.SetActive(false);
        participantsPanel.gameObject.SetActive(false);
        pgnHolder.gameObject.SetActive(false);
        theoryPanel.gameObject.SetActive(false);
        membersPanel.gameObject.SetActive(false);
        questionBatch.gameObject.SetActive(false);
    }
}
