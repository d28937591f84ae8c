/*
 * Answer panel that drives a PuzzleSolver for board-based questions and picks its mode from
 * questionItem.type. Type 8 shows board options and answers with a board view string. Type 7 lets
 * the student move the pieces of one side and checks the variations as a set. Other types set up a
 * puzzle with a move count and a side to move. The solver's submit and save buttons, recorded
 * moves and server replies to live checks all pass through this class into the base submit and
 * validation paths.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;
using CommonLib;

public class PuzzleAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private PuzzleSolver puzzleSolver;
    // Use this for initialization
    void Awake()
    {
        puzzleSolver.SetCallbacks(onSubmitClick, onSaveClick);
        puzzleSolver.SetAsPuzzleSolver();
    }

    protected override void setWindowSize()
    {
        base.setWindowSize();
        // Unlike the other panels, this one is centred in its parent instead of sitting on the
        // bottom background.
        transform.localPosition = new Vector3(0, 0);
    }

    public override void SetCourseQuestion(CourseQuestion question)
    {
        base.SetCourseQuestion(question);
        if(question.questionItem.type == 8)
        {
            puzzleSolver.SetAsBoardOptionsDisplay(validateAnswerInput);
            // Type 8 live-checks through the solver callback, not through RecordMove.
            puzzleSolver.SetSavedData(question.answerList, 2, question.fen, true);
        }
        else
        {
            // Undoes the board lock set by the base class so moves can be played.
            Board.Instance.AlwaysDisableBoard = false;
            Board.Instance.EnableBoardAccess = true;
            //Saved data
            puzzleSolver.SetSavedData(question.questionItem.mySolution.submittedVariations, 2, "", false);
        
            if (question.questionItem.type == 7)
            {
                Board.Instance.MoveSingleSideChessmen = true;
                // Type 7 needs no Puzzle setup.
                return;
            }

            int moveCount = -1;
            foreach (CourseAnswerVariation ansVar in question.answerList)
            {
                int n = ansVar.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries).Length;
                // n counts space-separated tokens; for example, 5 tokens give (5 − 1) / 2 + 1 = 3
                // and 2 tokens give 1. The largest value over all answers is kept, and it stays −1
                // if the list is empty.
                int m = (n - 1) / 2 + 1;
                moveCount = m > moveCount ? m : moveCount;
            }

            // The side to move comes from the FEN's second field, the active colour, compared with
            // "w".
            Puzzle puzzle = new Puzzle()
            {
                difficulty = question.questionItem.difficulty,
                result = question.puzzleResult,
                fen = question.fen,
                isWhiteToPlay = "w".Equals(question.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[1], System.StringComparison.CurrentCultureIgnoreCase),
                moveCount = moveCount
            };
            puzzleSolver.SetPuzzleQuestion(puzzle);
        }
	}

    protected override string checkForErrors()
    {
        // Skipped on Save and for type 10, so type 10 is always accepted on submit.
        if(isValidAnswer && currentQuestion.questionItem.type != 10)
        {
            List<CourseAnswerVariation> answerList = currentQuestion.answerList;
            if (currentQuestion.questionItem.type == 7)
            {
                //Check all the answers are equal
                List<CourseAnswerVariation> studentAnswerList = puzzleSolver.GetPuzzleVariations<CourseAnswerVariation>(false, false);
                // Example: with answers A and B, [A], [B, A] and [A, B] pass; [A, C] fails, as
                // does any list with more entries than there are answers.
                if (studentAnswerList.Count > answerList.Count)
                {
                    isValidAnswer = false;
                    return "";
                }
                foreach(CourseAnswerVariation studentAnswer in studentAnswerList)
                {
                    bool found = false;
                    foreach (CourseAnswerVariation answer in answerList)
                    {
                        if (studentAnswer.moveNames.Equals(answer.moveNames))
                        {
                            found = true;
                            break;
                        }
                    }
                    if(!found)
                    {
                        isValidAnswer = false;
                        break;
                    }
                }


            }
            else
            {
                // Skips the first answer and compares the board view with the first later answer
                // flagged isValid; if none is flagged, the flag stays true.
                foreach(CourseAnswerVariation answer in answerList.GetRange(1, answerList.Count - 1))
                {
                    if(answer.isValid)
                    {
                        //Only one answer in the list
                        isValidAnswer = answer.moveNames.Equals(puzzleSolver.GetCorrectAnswerBoardView());
                        break;
                    }
                }
            }
        }
        // No message is returned here, so a wrong answer shows the base's generic retry text.
        return base.checkForErrors();
    }

    protected override List<CourseAnswerVariation> collectAnswer()
    {
        if(currentQuestion.questionItem.type == 8)
        {
            CourseAnswerVariation answer = new CourseAnswerVariation();
            answer.moveNames = puzzleSolver.GetCorrectAnswerBoardView();
            return new List<CourseAnswerVariation>() { answer };
        }
        return puzzleSolver.GetPuzzleVariations<CourseAnswerVariation>(false, false);
    }

    protected override CourseAnswerVariation currentAnswerToValidate()
    {
        if(currentQuestion.questionItem.type == 8)
        {
            return new CourseAnswerVariation() { moveNames = puzzleSolver.GetCorrectAnswerBoardView() };
        }
        return puzzleSolver.GetCurrentVariation<CourseAnswerVariation>();
    }

    void onSaveClick(object puzzleVariationList)
    {
        // Both solver buttons submit without the click sound that OnSubmitClick plays.
        onSubmitWithSoundOption(false, MessageDataConstants.PuzzleVariationSubmitType.Save);
    }
 #region "Puzzle Solver Callbacks"

    void onSubmitClick(object puzzleVariationList)
    {
        onSubmitWithSoundOption(false, MessageDataConstants.PuzzleVariationSubmitType.Submit);
    }

    public override void RecordMove(List<string[]> moveList)
    {
        puzzleSolver.RecordMove(moveList, false);
        // Each recorded move triggers a live check of the current variation.
        validateAnswerInput();
    }

    public override void AutoCallRemoveLastMove()
    {
        puzzleSolver.AutoCallRemoveLastMove();
    }

    public override void AutoStopMovePlay()
    {
        puzzleSolver.StopAllOtherVariations(null);
    }

    
    public override void OnTryingCourseAnswerResponse(bool isValid)
    {
        if (currentQuestion.questionItem.type != 8)
        {
            // Type 8 ignores the reply; other types pass it to the solver.
            puzzleSolver.IsValidAnswer = isValid;
        }
    }
    #endregion
}
