/*
 * Sets up the board scene for answering one course question and passes board events to an answer
 * window picked by question type. BoardIsReady reads the question from sceneLoadData, configures
 * the shared Board singleton, loads any FEN position, and then calls addQuestionView to create the
 * window. Later callbacks are forwarded to that window: square selection, recorded moves,
 * move-play control and server answer responses. Going back switches to scene 3 with the
 * question's file ID.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using static Messages.MessageDataConstants;

public class CourseAnswerViewHandler : BaseGameViewHandler
{
    private CourseBaseAnswerWindow window;
    private CourseQuestion question;

    public override void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        teamGameBG.SetActive(false);
        individualGameBG.SetActive(true);
    }

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        // The scene must have been loaded with a "SolveCourseQuestion" entry holding a
        // SolveCourseQuestionResponse, or this lookup or cast throws.
        question = ((SolveCourseQuestionResponse)sceneLoadData["SolveCourseQuestion"]).question;
        Board.Instance.ShowQuestionAndHint(question.questionItem.indexValue + ": " + question.title, question.hint);
        if (question.fen != null && question.fen.Length > 0)
        {
            // FEN fields are separated by spaces and the second is the side to move, so "... w
            // KQkq - 0 1" passes true below. A non-empty FEN with no space would make
            // fenPositions[1] throw.
            string[] fenPositions = question.fen.Split(' ');
            Board.Instance.SetupInitialBoard(question.fen, "w".Equals(fenPositions[1]));
            Board.Instance.setupBoard(fenPositions, true, true);
        }
        Board.Instance.EnableMarkSquaresButton = false;
        Board.Instance.RotateBoard = question.rotateBoard;
        Board.Instance.ShowTimeElapsed(question.questionItem.mySolution.timeTaken, 0, 0);

        // Preselected squares and arrows are drawn for every type except Analysis and MarkOnBoard.
        // They are drawn 0.1 seconds later, after this method and addQuestionView have returned.
        if (question.questionItem.type != (int)CourseQuestionType.Analysis && question.questionItem.type != (int)CourseQuestionType.MarkOnBoard)
        {
            Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
            {
                Board.Instance.IsBoardSquareSelection = false;
                Board.Instance.SelectSquares(question.courseSelectedSquare);
                Board.Instance.DrawArrows(question.arrowList);
            });
        }

        addQuestionView();
    }

    public override void CreateBoardView()
    {
        base.CreateBoardView();

        if (GlobalData.Instance.IsLandscape)
        {
            // In landscape, the board's x is aligned with topBG's local x and its y is set to 0.
            Board.Instance.SetBoardPosition(topBG.localPosition.x, 0f);
        }
    }

    private void addQuestionView()
    {
        // Analysis and any type not listed leave window null, so only the calls that check for
        // null are safe for those questions.
        switch ((MessageDataConstants.CourseQuestionType)question.questionItem.type)
        {
            case MessageDataConstants.CourseQuestionType.Theory:
                window = PrefabHandler.Instance.getNewPrefab<TheoryAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.Video:
                window = PrefabHandler.Instance.getNewPrefab<VideoAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.YesNo:
                window = PrefabHandler.Instance.getNewPrefab<YesNoAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.MultipleChoice:
                window = PrefabHandler.Instance.getNewPrefab<MultipleChoiceAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.WriteNotation:
                window = PrefabHandler.Instance.getNewPrefab<WriteBoardNotationAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.MarkOnBoard:
                window = PrefabHandler.Instance.getNewPrefab<MarkOnTheBoardAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.IdentifyChessmen:
                window = PrefabHandler.Instance.getNewPrefab<IdentifyChessmenAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen:
                window = PrefabHandler.Instance.getNewPrefab<RelativeValueAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.MoveSingleSide:
            case MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves:
            case MessageDataConstants.CourseQuestionType.Puzzle:
                window = PrefabHandler.Instance.getNewPrefab<PuzzleAnswerWindow>(layer2.transform);
                break;
            case MessageDataConstants.CourseQuestionType.Analysis:
                break;
        }

        if (window != null)
        {
            // Answer evaluation is turned off only while SetCourseQuestion fills in the window,
            // and is turned back on afterwards.
            window.EvaluateAnswerInput = false;
            window.SetCourseQuestion(question);
            window.EvaluateAnswerInput = true;
        }
    }

    public override void CreateNotationsView()
    {
        // Don't show notation for course and puzzle
    }

    public override void OnSelectedSquareChange(Square square)
    {
        // This call does not check for null, unlike RecordMove, so it needs a window to exist.
        window.OnSelectedSquareChange(square);
    }

    

    public override void OnBackButtonClicked()
    {
        Dictionary<string, object> loadData = new Dictionary<string, object>();
        loadData.Add("CourseListPopup", question.questionItem.fileID);
        // Scene 3 receives the question's file ID under "CourseListPopup".
        Scene0Controller.SwitchScene(3, loadData);
    }

    public override void RecordMove(List<string[]> recordList)
    {
        if (window != null)
        {
            window.RecordMove(recordList);
        }
    }

    public override void AutoCallRemoveLastMove()
    {
        // This call has no null check, so it needs a window to exist.
        window.AutoCallRemoveLastMove();
    }

    public override void AutoStopMovePlay()
    {
        window.AutoStopMovePlay();
    }

    public override MessageDataConstants.CourseQuestionType GetCourseQuestionType
    {
        get
        {
            return (MessageDataConstants.CourseQuestionType)question.questionItem.type;
        }
    }

    public override void OnTryingCourseAnswerResponse(TryingCourseAnswerResponse moveResponse)
    {
        // For IdentifyBoardAfterMoves, the server's bestMove is checked on the board. These
        // questions also use PuzzleAnswerWindow, so they reach the validity check below as well.
        if (question.questionItem.type == (int)CourseQuestionType.IdentifyBoardAfterMoves)
        {
            Board.Instance.ValidateMoveResponse(moveResponse.bestMove, true, true);
        }

        // Only puzzle-style windows receive the validity result, and the other window types ignore
        // the response.
        if (window is PuzzleAnswerWindow)
        {
            window.OnTryingCourseAnswerResponse(moveResponse.isValid);
        }
    }

    /// <summary>
    /// This is the same file ID that OnBackButtonClicked passes when it returns to the course list.
    /// </summary>
    public override long CurrentlySolvingFileID
    {
        get { return question.questionItem.fileID; }
    }
}
