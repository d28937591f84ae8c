/*
 * Runs the screen for discussing a course question. It reads a DiscussCourseQuestionResponse from
 * sceneLoadData and works out the side to move and the matching puzzle rating entry. It then lays
 * out the board, chat and batch filter according to the question type. Video questions skip the
 * base chat peripherals and load a full-screen video holder, theory questions get a theory view
 * with prev/next callbacks, and other types show submitted solutions. CreateOtherPeripherals and
 * BoardIsReady both call setupCourseData, so whichever runs first fills the shared fields, and
 * hasSetupData limits the rating lookup and participant sort to one run. Outgoing chat and move
 * suggestions carry the question's qID, and incoming discussion chat is filtered by it.
 */
using System;
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;

public class DiscussCourseViewHandler : TeamGameViewHandler
{
    /// <summary>
    /// Reassigned from sceneLoadData on every setupCourseData call, so it always reflects the
    /// scene's current payload.
    /// </summary>
    private Messages.DiscussCourseQuestionResponse courseResponse;
    /// <summary>
    /// Chat groups of the current institution whose groupId appears in the question's
    /// sharedBatches; cleared and rebuilt on each CreateOtherPeripherals.
    /// </summary>
    private List<Messages.ChatGroup> assignedChatGroupList = new List<ChatGroup>();
    /// <summary>
    /// First entry matching both the question type and its difficulty; stays null when no entry
    /// matches, and is passed on as null to the views.
    /// </summary>
    private Messages.PuzzleRatingCalculation puzzleRatingCalculation;
    /// <summary>
    /// Set after the first setupCourseData so the rating search and participant sort are not
    /// repeated.
    /// </summary>
    private bool hasSetupData;
    private bool isWhiteToPlay;
    /// <summary>
    /// FEN split on spaces; field 1 is the side-to-move field read into isWhiteToPlay.
    /// </summary>
    private string[] currentFen;
    /// <summary>
    /// Batch last chosen through onBatchChange; null until the first selection.
    /// </summary>
    private ChatGroup selectedBatch;
    #region Overriden Methods
    public override void CreateNotationsView()
    {
    }

    public override void CreateOtherPeripherals()
    {
        setupCourseData();
        assignedChatGroupList.Clear();
        foreach (Messages.ChatGroup chatGroup in SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID))
        {
            // Only groups shared with this question are kept for the batch selector.
            if (courseResponse.question.sharedBatches.Contains(chatGroup.groupId))
                assignedChatGroupList.Add(chatGroup);
        }
        // Video-type questions are treated as a pure chat discussion and bypass the base
        // peripherals below.
        bool isDiscussCourseChat = courseResponse.question.questionItem.type == (int)MessageDataConstants.CourseQuestionType.Video;
        bool isTheoryCourse = courseResponse.question.questionItem.type == (int)MessageDataConstants.CourseQuestionType.Theory;
        if (!isDiscussCourseChat)
        {
            base.CreateOtherPeripherals();
            if (isTheoryCourse)
            {
                CommonUtils.GenericCallback prevClickCallback = null;
                CommonUtils.GenericCallback nextClickCallback = null;
                // Theory navigation callbacks are only set when the first answer variation is not
                // valid; otherwise both stay null. This line requires answerList to have at least
                // one entry.
                if (!courseResponse.question.answerList[0].isValid)
                {
                    if (courseResponse.prevQuesID > 0) prevClickCallback = onPrevClick;
                    if (courseResponse.nextQuesID > 0) nextClickCallback = onNextClick;
                }
                TeamGameChat.Instance.SetCourseTheoryView(courseResponse.question, prevClickCallback, nextClickCallback);
            }
            else TeamGameChat.Instance.UpdateCourseSolutions(courseResponse.submittedAnswers, isWhiteToPlay, puzzleRatingCalculation);
            // The second argument is true only for a theory question whose first answer is not
            // valid.
            TeamGameChat.Instance.UpdateDiscussCourseBatches(assignedChatGroupList,isTheoryCourse && !courseResponse.question.answerList[0].isValid, onBatchChange);
        }
        ParticipantsButton participantsButton = PrefabHandler.Instance.getNewPrefab<ParticipantsButton>(layer1.transform);
        // The participants button is always created, but it is moved to the top right only in
        // landscape, and only for video questions or theory questions without a valid first
        // answer.
        if (isDiscussCourseChat || (isTheoryCourse && !courseResponse.question.answerList[0].isValid))
        {
            if (GlobalData.Instance.IsLandscape)
                participantsButton.SetButtonAtTopRight();
        }
    }

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        setupCourseData();
        setupBoard();
    }
    #endregion

    #region Private Methods
    private void setupCourseData()
    {
        courseResponse = (DiscussCourseQuestionResponse)sceneLoadData["DiscussCourse"];
        currentFen = courseResponse.question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        // For the FEN "8/8/8/8/8/8/8/K6k b - - 0 1", field 1 is "b", so isWhiteToPlay is false. A
        // FEN with a single field defaults to white.
        isWhiteToPlay = currentFen.Length > 1 ? "w".Equals(currentFen[1]) : true;
        if (!hasSetupData)
        {
            //Find Puzzle Rating
            Messages.CourseScoreCalculation courseScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<Messages.CourseScoreCalculation>();
            // Takes the first score calculation whose type matches the question, then the first
            // entry with the same difficulty. The outer break stops after the type match even when
            // no difficulty matched.
            for (int cc = courseScoreCalculation.scoreCalculationList.Count, i = 0; i < cc; i++)
            {
                if (courseResponse.question.questionItem.type == courseScoreCalculation.scoreCalculationList[i].questionType)
                {
                    List<Messages.PuzzleRatingCalculation> puzzleRatingCalculationList = courseScoreCalculation.scoreCalculationList[i].scoreCalculation;
                    for (int pc = puzzleRatingCalculationList.Count, j = 0; j < pc; j++)
                    {
                        if (puzzleRatingCalculationList[j].difficultyLevel == courseResponse.question.questionItem.difficulty)
                        {
                            puzzleRatingCalculation = puzzleRatingCalculationList[j];
                            break;
                        }
                    }
                    break;
                }
            }

            // Sorts participants in place, once, before any view reads the list.
            sortPlayerData();
            hasSetupData = true;
        }
    }

    private void setupBoard()
    {
        CourseQuestion question = courseResponse.question;
        Board.Instance.HideBothTimers();
        Board.Instance.ShowQuestionAndHint(question.questionItem.indexValue + ": " + question.title, question.hint);
        Board.Instance.IsRecording = true;
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        int playerCount = courseResponse.participants.Count;
        bool isCourseOwner = false;
        // Only the first participant with the local playerId gets a solve status; if none matches,
        // the owner label is shown later.
        for (int i = 0; i < playerCount; i++)
        {
            if (courseResponse.participants[i].playerId == PlayerInfo.Instance.playerId)
            {
                isCourseOwner = true;
                Board.Instance.SetSolveStatus(courseResponse.participants[i], puzzleRatingCalculation, (MessageDataConstants.CourseQuestionType)courseResponse.question.questionItem.type);
                break;
            }
        }
        
        // For video questions the board sits at the origin on a full-screen background, and the
        // first answer's moveNames feed the video holder.
        if (courseResponse.question.questionItem.type == (int)MessageDataConstants.CourseQuestionType.Video)//Chat section type
        {
            GameTableController.Instance.SetSingleFullScreenBG();
            Board.Instance.SetBoardPosition(0,0);
            Board.Instance.SetVideoHolder(courseResponse.question.answerList[0].moveNames,true,false);
        }
        else
        {
            // Pieces are placed only when a non-empty FEN is present.
            if (question.fen != null && question.fen.Length > 0)
            {
                Board.Instance.SetupInitialBoard(question.fen, isWhiteToPlay, 0, true, false);
                Board.Instance.setupBoard(currentFen, true, true);
            }
            Board.Instance.EnableMarkSquaresButton = false;
            Board.Instance.RotateBoard = question.rotateBoard;
            // Relies on the enum order: every type numerically below MoveSingleSide keeps the
            // board permanently disabled.
            Board.Instance.AlwaysDisableBoard = question.questionItem.type < (int)MessageDataConstants.CourseQuestionType.MoveSingleSide;
            Board.Instance.DisabledBoardAlpha(0);
            // Square selection and arrows are applied after a 0.1 s delay rather than right after
            // the board setup calls above.
            Scene0Controller.Instance.CallAfterDelay(0.1f, () => {
                Board.Instance.IsBoardSquareSelection = false;
                Board.Instance.SelectSquares(question.courseSelectedSquare);
                Board.Instance.DrawArrows(question.arrowList);
            });
            if (courseResponse.question.questionItem.type == (int)MessageDataConstants.CourseQuestionType.IdentifyChessmen)
            {
                Board.Instance.SetIdentifyChessmen(courseResponse.question.answerList[0].moveNotations);
            }
            if (!isCourseOwner)
            {
                Board.Instance.ShowMeAsPuzzleOwner("Question Owner");
            }
        }
        // Prev/next buttons are enabled only for positive IDs, but both callbacks are attached
        // either way.
        Board.Instance.EnablePrevButton = courseResponse.prevQuesID > 0;
        Board.Instance.EnableNextButton = courseResponse.nextQuesID > 0;
        Board.Instance.PrevClickCallback = onPrevClick;
        Board.Instance.NextClickCallback = onNextClick;
    }

    /// <summary>
    /// An already-solved neighbour opens its discussion; otherwise a solve request is sent.
    /// onNextClick mirrors this.
    /// </summary>
    private void onPrevClick()
    {
        if(courseResponse.prevQuesSolved)
            BaseController.Instance.SendDiscussCourseAnswerRequest(courseResponse.prevQuesID);
        else BaseController.Instance.SendSolveCourseQuestionRequest(courseResponse.prevQuesID);
    }

    private void onNextClick()
    {
        if (courseResponse.nextQuesSolved)
            BaseController.Instance.SendDiscussCourseAnswerRequest(courseResponse.nextQuesID);
        else BaseController.Instance.SendSolveCourseQuestionRequest(courseResponse.nextQuesID);
    }

    public override List<CourseAnswerVariation> GetCorrectAnswerList()
    {
        return courseResponse.question.answerList;
    }

    /// <summary>
    /// Only the move names and notations go into the variation, sent with this question's qID and
    /// the chat being replied to.
    /// </summary>
    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        Messages.CourseAnswerVariation courseAnswerVariation = new Messages.CourseAnswerVariation();

        courseAnswerVariation.moveNames = moveNames;
        courseAnswerVariation.moveNotations = moveNotations;

        Messages.SendCourseChatVariation sendCourseChatVariation = new Messages.SendCourseChatVariation();
		sendCourseChatVariation.qID = courseResponse.question.questionItem.qID;
		sendCourseChatVariation.variation = courseAnswerVariation;
        sendCourseChatVariation.replyChatId = replyChatId;
		MessageHandler.Instance.SendMessage(sendCourseChatVariation,true);
    }

    public override void OnSendGameChat(string message, long chatTeamID)
    {
        // Plain chat for this question, always sent with replyChatId 0.
        Messages.SendCourseChat sendCourseChat = new Messages.SendCourseChat();
        sendCourseChat.qID = courseResponse.question.questionItem.qID;
        sendCourseChat.chatMessage = message;
        sendCourseChat.replyChatId = 0;
        MessageHandler.Instance.SendMessage(sendCourseChat,true);
    }

    public override void OnDiscussionChat(BaseDiscussionChat discussionChat)
    {
        // Chat addressed to any other question is dropped.
        if(discussionChat.sourceID == courseResponse.question.questionItem.qID)
        {
            base.OnDiscussionChat(discussionChat);
            TeamGameChat.Instance.ReceivedDiscussionChat(discussionChat, isWhiteToPlay);
        }
    }
    #endregion

    public override void CreatePlayers()
    {
    }

    #region Participants View
    public override void ShowPuzzleParticipantsPopup()
    {
        // The popup receives onBatchChange, so a batch picked there flows back through this
        // handler.
        PuzzleParticipantsPopup participantsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2);
        participantsPopup.SlidePopup(BasePopup.SLIDE_FROM_BOTTOM);
        participantsPopup.showPopup();
        participantsPopup.SetData(courseResponse.participants, puzzleRatingCalculation, (MessageDataConstants.CourseQuestionType)courseResponse.question.questionItem.type, selectedBatch, assignedChatGroupList, onBatchChange);
    }

    /// <summary>
    /// Pushes the new batch to the chat, and to the participants popup only while it is open.
    /// </summary>
    private void onBatchChange(object newSelection)
    {
        selectedBatch = (ChatGroup)newSelection;
        if (TeamGameChat.Instance != null) TeamGameChat.Instance.OnBatchChange(selectedBatch);
        if(PrefabHandler.Instance.IsOpen<PuzzleParticipantsPopup>())
        PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>().RefreshCourseListView(selectedBatch);
    }
    #endregion

    public override void OnBackButtonClicked()
    {
        Dictionary<string, object> requestData = new Dictionary<string, object>();
        // Returns to scene 3 with the question's fileID under "CourseListPopup".
        requestData.Add("CourseListPopup", courseResponse.question.questionItem.fileID);
        Scene0Controller.SwitchScene(3, requestData);
    }

    #region Sorting
    private void sortPlayerData()
    {
        // Orders the list with ViewUtils.SortSolvePlayer.
        courseResponse.participants.Sort(ViewUtils.SortSolvePlayer);
    }
    #endregion
}
