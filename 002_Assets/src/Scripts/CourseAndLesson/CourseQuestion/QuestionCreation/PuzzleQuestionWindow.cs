/*
 * Question editor for puzzle-style questions that switches the shared Board between a free
 * board-editing mode and an answer-recording mode driven by PuzzleSolver. OnEditBoardClick clears
 * recorded variations and lets pieces be placed freely. OnAddAnswerClick rebuilds the board from
 * its current position and shows the solver, so moves made afterwards are recorded through
 * RecordMove. AddPGNData reads the variations back together with the board's initial FEN. The
 * question type decides extra behaviour, including whether the result field is shown and saved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Messages;
using CommonLib;

public class PuzzleQuestionWindow : BaseQuestionWindow {
	[SerializeField]
	private GameObject addAnswerButton;
	[SerializeField]
	private GameObject editBoardButton;
	[SerializeField]
	private PuzzleSolver puzzleSolver;
	[SerializeField]
	private GameObject resultHolder;
	[SerializeField]
	private Text resultText;

	private void Awake () {
		puzzleSolver.IsCourseQuestion = true;
		// Only the submit callback is registered; the other two slots are passed null.
		puzzleSolver.SetCallbacks (onPuzzleSolverSubmit, null, null);

		ClearQuestion ();
	}

	public override void SetBoard () {
		base.SetBoard ();
		Board.Instance.RotateBoard = false;

		// MoveSingleSide and IdentifyBoardAfterMoves hide the result field. Every other type shows
		// it, and that is also what makes AddPGNData save the result text.
		MessageDataConstants.CourseQuestionType blockQuestionType = questionType;
		switch (blockQuestionType) {
		case MessageDataConstants.CourseQuestionType.MoveSingleSide: {
			Board.Instance.MoveSingleSideChessmen = true;
			resultHolder.SetActive (false);
			break;
		}

		case MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves: {
			puzzleSolver.SetAsBoardOptionsDisplay (null);
			resultHolder.SetActive (false);
			break;
		}

		default: {
			resultHolder.SetActive (true);
			break;
		}
		}
	}

	public override void LoadQuestionData (PGNLinkData questionData, bool setupBoard) {
		base.LoadQuestionData (questionData, setupBoard);

		if (questionData.QuestionType == MessageDataConstants.CourseQuestionType.Puzzle) {
			resultText.text = questionData.ResultText;
		}

		// Switches into answer mode without a click sound, which shows the solver, before the
		// saved variations are handed to it.
		OnAddAnswerClick (false);
		puzzleSolver.SetSavedData<BasePuzzleVariation> (questionData.CourseAnswers, 2,
			questionData.FEN, questionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves);
	}

	public override string ValidateInputs () {
		// Later checks overwrite earlier ones, so the message from the last failing check is
		// returned. For IdentifyBoardAfterMoves with no variations and no correct board view, the
		// correct-board-view message wins. An empty string means the inputs are valid.
		string message = "";
		if (!puzzleSolver.HasAnyVariation) {
			message = "Please Add Answers";
		}

		if (questionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves) {
			if (!puzzleSolver.HasBoardViewData) {
				message = "Please Add Answer Board Views";
			}

			if (!puzzleSolver.HasCorrectAnswerBoardView) {
				message = "Please add Correct Answer Board View";
			}
		}

		return message;
	}

	public override void AddPGNData (PGNLinkData pgnData) {
		base.AddPGNData (pgnData);
		pgnData.SetCourseAnswers<CourseAnswerVariation> (puzzleSolver.GetPuzzleVariations<CourseAnswerVariation> (true,
			questionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves));
		pgnData.FEN = Board.Instance.InitialFEN;

		//	Result Text
		if (resultHolder.gameObject.activeSelf) {
			// Only types whose result field is shown reach this line; for the others ResultText is
			// left untouched here.
			pgnData.ResultText = resultText.text;
		}
	}

	public void OnResultClick () {
		AudioObject.Instance.PlayButtonClick ();

		// The popup's options come from the stored ABFeatures message. The chosen item only
		// updates the label; AddPGNData saves it later.
		ABFeatures abData = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();
		RangeSelectionPopup rangeSelectionPopup =
			PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup> (PopupLayer.Instance.Layer2, true);

		rangeSelectionPopup.SetData ("Puzzle Result", resultText.text, abData.puzzleResult,
			(string selectedItem, int selectedIndex) => {
				resultText.text = selectedItem;
			});
		rangeSelectionPopup.showPopup (0f);
	}

	public void OnAddAnswerClick (bool playSound) {
		if (playSound) {
			AudioObject.Instance.PlayButtonClick ();
		}

		editBoardButton.SetActive (true);
		addAnswerButton.SetActive (false);
		puzzleSolver.gameObject.SetActive (true);

		if (questionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves) {
			puzzleSolver.SetAsBoardOptionsDisplay (null);
		}

		//	Setup Board
		Board.Instance.FreeMovement = false;
		Board.Instance.RemovePuzzleCreatorView ();

		// Joins the FEN fields back with spaces, so ["8/8/8/8/8/8/8/K6k", "w", "-", "-", "0", "1"]
		// becomes one FEN string. Field 1 is the side to move, so the array needs at least two
		// entries.
		string[] boardDataArray = Board.Instance.GetCurrentBoardFENArray ();
		string boardFEN = boardDataArray [0];
		int arrayLength = boardDataArray.Length;
		for (int i = 1; i < arrayLength; i++) {
			boardFEN += " " + boardDataArray [i];
		}

		Board.Instance.SelectedPawn = null;
		// Reinitializes the board from its current position, taking the side to move from the
		// FEN's active-colour field.
		Board.Instance.SetupInitialBoard (boardFEN, boardDataArray [1].Equals ("w"), 0L, true, false);
		Board.Instance.setupBoard (boardDataArray, true, true);
	}

	public override void RecordMove (List<string[]> moveList) {
		puzzleSolver.RecordMove (moveList, false);
	}

	public override void AutoStopMovePlay () {
		puzzleSolver.StopAllOtherVariations (null);
	}

	public void OnEditBoardClick (bool playSound) {
		if (playSound) {
			AudioObject.Instance.PlayButtonClick ();
		}

		addAnswerButton.SetActive (true);
		editBoardButton.SetActive (false);
	
		// Leaving answer mode discards all recorded variations before free movement is enabled
		// again.
		puzzleSolver.ClearAllVariations ();
		puzzleSolver.gameObject.SetActive (false);
		Board.Instance.SelectedPawn = null;
		Board.Instance.FreeMovement = true;
		Board.Instance.SetPuzzleCreatorView ();
	}

	/// <summary>
	/// Stays in answer mode with an empty board data array when the solver has an active board
	/// view; otherwise returns the board to free editing.
	/// </summary>
	private void onPuzzleSolverSubmit (object puzzleVariationList) {
		if (puzzleSolver.HasAnyActiveBoardView) {
			puzzleSolver.gameObject.SetActive (true);
			Board.Instance.FreeMovement = false;
			Board.Instance.RemovePuzzleCreatorView ();
			Board.Instance.setupBoard (new string[]{}, true, true);
		} else {
			Board.Instance.SelectedPawn = null;
			Board.Instance.FreeMovement = true;
			Board.Instance.SetPuzzleCreatorView ();
		}
	}

	public override void ClearQuestion () {
		// Edit mode is entered before the base reset runs.
		OnEditBoardClick (false);
		base.ClearQuestion ();
	}
}
