/*
 * Base for question-editor windows that drive the shared Board singleton. SetBoard puts the board
 * into free-moving puzzle-creator mode. LoadQuestionData restores a saved position, marked squares
 * and arrows, and AddPGNData writes the board's current state back into a PGNLinkData.
 * ClearQuestion wipes selections and arrows, and subclasses override the empty hooks.
 */
using System.Collections.Generic;

using CommonLib;
using Messages;
using UnityEngine;

public class BaseQuestionWindow : MonoBehaviour
{
	protected MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;
	public MessageDataConstants.CourseQuestionType QuestionType
	{
		get
		{
			return questionType;
		}
		set
		{
			questionType = value;
		}
	}

	protected CourseQuestionCreationWindow courseQuestionCreationWindow = null;
	public virtual void SetBoard()
	{
		Board.Instance.gameObject.SetActive(true);
		Board.Instance.RemoveVideoHolder();
		Board.Instance.SelectedPawn = null;
		Board.Instance.HidePuzzleQuestion();
		Board.Instance.FreeMovement = true;
		Board.Instance.SetPuzzleCreatorView();
		Board.Instance.EnableMarkSquaresButton = true;
		Board.Instance.ClearAllMarkedSquares();
		Board.Instance.MoveSingleSideChessmen = false;
	}

	public CourseQuestionCreationWindow CourseQuestionCreationWindow
	{
		set
		{
			courseQuestionCreationWindow = value;
		}
	}

	public virtual void RecordMove(List<string[]> moveList)
	{ }

	public virtual void AutoStopMovePlay()
	{ }

	public virtual void OnSelectedSquareChange(Square square)
	{ }

	public virtual void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
	{
		if (setupBoard)
		{
			string fen = questionData.FEN;
			// FEN fields are space-separated and the second names the side to move, so a FEN with
			// no second field leaves the board unchanged while the squares and arrows below are
			// still drawn.
			string[] items = fen.Split(ValueConstants.SPACE_SPLIT_OPTION);

			try
			{
				if (items.Length > 1)
				{
					bool isWhiteMove = ValueConstants.WHITE_COLOR.Equals(items[1], System.StringComparison.OrdinalIgnoreCase);
					Board.Instance.SetupInitialBoard(fen, isWhiteMove, 0, true, false);
				}
			}
			catch(System.Exception e)
			{
				Debug.LogError(e.Message);
			}

			Board.Instance.SelectSquares(questionData.SelectedSquares);
			Board.Instance.DrawArrows<BaseArrow>(questionData.ArrowList);
		}

		Board.Instance.SetPuzzleCreatorView();//need this even if just adding new question without setting previous data to display variations properly
	}

	public virtual string ValidateInputs()
	{
		// An empty string means no validation error in the base implementation.
		return "";
	}

	public virtual void AddPGNData(PGNLinkData pgnData)
	{
		if(Board.Instance.gameObject.activeSelf)
		{
			Board.Instance.SelectedPawn = null;
			pgnData.RotateBoard = false;
			// When the board is hidden, the FEN already stored in pgnData is kept.
			if (Board.Instance.IsBoardVisible)
				pgnData.FEN = Board.Instance.GetCurrentBoardFENString();

			// Cleared first so arrows from earlier saves don't pile up; only CourseArrow instances
			// are copied.
			pgnData.ArrowList.Clear();
			foreach(CourseArrow courseArrow in Board.Instance.GetAllArrows<CourseArrow>())
				pgnData.ArrowList.Add(courseArrow);

			pgnData.SelectedSquares = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
		}
	}

	public virtual void ClearQuestion()
	{
		Board.Instance.SelectedPawn = null;
		Board.Instance.RotateBoard = false;
		Board.Instance.SelectSquares(null);
		Board.Instance.ClearAllArrows();
	}
}
