/*
 * Editor for questions whose answer is a list of notations: either move notations recorded as
 * moves are played, or square names picked on the board. It toggles between a free board-editing
 * mode and an answer mode. In answer mode each recorded move list or square selection replaces the
 * whole answer list in NotationAnswerHolder. Answers are saved as one space-joined string in the
 * first answer's moveNames, and moveNotations holds "Square" or "Notation" so the mode can be
 * restored. After each change the layout panel is re-toggled after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;

using Messages;
using CommonLib;

public class WriteBoardNotationWindow : BaseQuestionWindow {
	[SerializeField]
	private GameObject layoutPanel;

	[SerializeField]
	private GameObject addAnswerButton;
	[SerializeField]
	private GameObject editBoardButton;
	[SerializeField]
	private NotationAnswerHolder notationAnswerHolder;

	/// <summary>
	/// True only in square-selection answer mode. It gates OnSelectedSquareChange, so selections
	/// made while editing the board are ignored.
	/// </summary>
	private bool trackSquareSelectionChange;

	private void Awake () {
		notationAnswerHolder.IsQuestion = true;
		OnEditBoardClick (false);
	}

	public override void SetBoard () {
		base.SetBoard ();
		Board.Instance.RotateBoard = false;
	}

	public override void LoadQuestionData (PGNLinkData questionData, bool setupBoard) {
		base.LoadQuestionData (questionData, setupBoard);
		string answerType = questionData.FirstAnswer.moveNotations;
		// Splits on the configured separator, dropping empty pieces, then trims each piece; "e4
		// d5" gives ["e4", "d5"].
		string[] saveAnswerList = questionData.FirstAnswer.moveNames.Split (ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);

		//	Remove Empty answers
		int noOfAnswers = saveAnswerList.Length;

		List<string> answerList = new List<string> ();
		for (int i = 0; i < noOfAnswers; i++) {
			answerList.Add (saveAnswerList [i].Trim ());
		}

		// Any stored type that does not contain "Notation" reopens in square-selection mode.
		HandleAddAnswerView (answerType.Contains ("Notation"));
		notationAnswerHolder.AddAnswerList (answerList);

		inactivateAndActivateScroller ();
	}

	public override string ValidateInputs () {
		string message = "";
		if (notationAnswerHolder.AnswerList.Count == 0) {
			message = "Please Add Notation Answers";
		}

		return message;
	}

	public override void AddPGNData (PGNLinkData pgnData) {
		base.AddPGNData (pgnData);
		List<string> answerList = notationAnswerHolder.AnswerList;
		int noOfAnswers = answerList.Count;

		CourseAnswerVariation userResponse = new CourseAnswerVariation ();
		// Relies on ValidateInputs having required at least one answer for answerList[0]. For
		// example, ["e4", "d5"] is saved as "e4 d5".
		userResponse.moveNotations = Board.Instance.IsBoardSquareSelection ? "Square" : "Notation";
		userResponse.moveNames = answerList [0];
		userResponse.isValid = true;
		for (int i = 1; i < noOfAnswers; i++) {
			userResponse.moveNames += " " + answerList [i];
		}

		pgnData.FirstAnswer = userResponse;
		pgnData.FEN = Board.Instance.InitialFEN;
	}

	public void OnAddAnswerClick (bool isMoveNotation) {
		AudioObject.Instance.PlayButtonClick ();

		HandleAddAnswerView (isMoveNotation);
	}

	public void HandleAddAnswerView (bool isMoveNotation) {		
		editBoardButton.SetActive (true);
		addAnswerButton.SetActive (false);
		notationAnswerHolder.gameObject.SetActive (true);

		//	Setup Board
		Board.Instance.FreeMovement = false;
		Board.Instance.RemovePuzzleCreatorView ();
		// Square mode hides the mark-squares button and reads the current selection at once, so
		// squares that are already marked become answers.
		Board.Instance.IsBoardSquareSelection = !isMoveNotation;
		if (!isMoveNotation) {
			trackSquareSelectionChange = true;
			Board.Instance.EnableMarkSquaresButton = false;
			OnSelectedSquareChange (null);
		}

		string[] boardDataArray = Board.Instance.GetCurrentBoardFENArray ();
		string boardFEN = boardDataArray [0];
		int arrayLength = boardDataArray.Length;
		for (int i = 1; i < arrayLength; i++) {
			boardFEN += " " + boardDataArray [i];
		}

		// Unlike in the puzzle editor, the side-to-move argument is always true here.
		Board.Instance.SetupInitialBoard (boardFEN, true, 0L, true, false);
		Board.Instance.setupBoard (boardDataArray, true, true);

		inactivateAndActivateScroller ();
	}

	public override void OnSelectedSquareChange (Square square) {
		if (trackSquareSelectionChange) {
			CourseSelectedSquares selectedSquareData = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares> ();
			updateNotationAnswer (selectedSquareData.squareNameList);
		}
	}

	public override void RecordMove (List<string[]> moveList) {
		List<string> notationList = new List<string> ();
		int length = moveList.Count;
		for (int i = 0; i < length; i++) {
			int noOfMoveInEachList = moveList [i].Length;
			for (int j = 0; j < noOfMoveInEachList; j++) {
				string moveData = moveList [i] [j];
				if (null != moveData && moveData.Length > 0) {
					string[] splitData = moveData.Split (ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
					// Each non-empty move string must split into at least seven fields, and the
					// seventh field is taken as its notation. Null and empty entries are skipped.
					notationList.Add (splitData [6]);
				}
			}
		}

		// The recorded list replaces the shown answers rather than adding to them.
		updateNotationAnswer (notationList);
	}

	private void updateNotationAnswer (List<string> notationList) {
		notationAnswerHolder.AddAnswerList (notationList);
		inactivateAndActivateScroller ();
	}

	public void OnEditBoardClick (bool playSound) {
		if (playSound) {
			AudioObject.Instance.PlayButtonClick ();
		}

		addAnswerButton.SetActive (true);
		editBoardButton.SetActive (false);
		notationAnswerHolder.ClearAll ();
		notationAnswerHolder.gameObject.SetActive (false);
		// The mark-squares button is restored and selection mode turned off only when square
		// selection was on.
		if (Board.Instance.IsBoardSquareSelection) {
			Board.Instance.EnableMarkSquaresButton = true;
			Board.Instance.IsBoardSquareSelection = false;
		}

		Board.Instance.SelectedPawn = null;
		Board.Instance.FreeMovement = true;
		Board.Instance.SetPuzzleCreatorView ();
		trackSquareSelectionChange = false;
		inactivateAndActivateScroller ();
	}

	private void inactivateAndActivateScroller () {
		// Turns the panel off and on again after 0.1 seconds, so it re-runs its enable handling
		// once the answer views have changed.
		Scene0Controller.Instance.CallAfterDelay (0.1f, () => {
			layoutPanel.SetActive (false);
			layoutPanel.SetActive (true);
		});
	}

	public override void ClearQuestion () {
		OnEditBoardClick (false);
		base.ClearQuestion ();
	}
}
