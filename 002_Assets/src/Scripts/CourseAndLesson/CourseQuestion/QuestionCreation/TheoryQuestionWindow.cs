/*
 * Editor for a written theory question whose text is saved in the first answer's moveNames. A
 * single toggle decides whether the board is shown with it. The toggle's state is saved as the
 * answer's isValid flag, and checkForshowRightMark applies it to board visibility and to the
 * creation window's panel size.
 */
using UnityEngine;
using UnityEngine.UI;

using Messages;
using CommonLib;

public class TheoryQuestionWindow : BaseQuestionWindow {
	[SerializeField]
	private InputField theoryField;
	[SerializeField]
	private GameObject showBoardField;
	[SerializeField]
	private GameObject showRightMark;

	/// <summary>
	/// Defaults to showing the board; ClearQuestion restores the same default.
	/// </summary>
	private void Awake () {
		showRightMark.SetActive (true);
	}

	public override void SetBoard () {
		base.SetBoard ();
		Board.Instance.RotateBoard = false;
		// The show-board toggle is hidden during online coaching.
		showBoardField.SetActive (!GameTableController.Instance.IsOnlineCoaching);
	}

	public override void LoadQuestionData (PGNLinkData questionData, bool setupBoard) {
		base.LoadQuestionData (questionData, setupBoard);
		showRightMark.SetActive (questionData.FirstAnswer.isValid);
		theoryField.text = questionData.FirstAnswer.moveNames;
		checkForshowRightMark ();
	}

	public void OnShowRightBoardClick () {
		AudioObject.Instance.PlayButtonClick ();
		showRightMark.SetActive (!showRightMark.activeSelf);
		checkForshowRightMark ();
	}

	private void checkForshowRightMark () {
		Board.Instance.IsBoardVisible = showRightMark.activeSelf;
		// SetPanelSize receives true when the board is hidden.
		courseQuestionCreationWindow.SetPanelSize (!showRightMark.activeSelf);
	}

	public override string ValidateInputs () {
		string message = "";
		if (theoryField.text.Length == 0) {
			message = "Please write the subject theory.";
		}

		return message;
	}

	public override void AddPGNData (PGNLinkData pgnData) {
		base.AddPGNData (pgnData);

		CourseAnswerVariation userResponse = new CourseAnswerVariation ();
		userResponse.isValid = showRightMark.activeSelf;
		userResponse.moveNames = theoryField.text;
		pgnData.FirstAnswer = userResponse;
	}

	public override void ClearQuestion () {
		base.ClearQuestion ();
		showRightMark.SetActive (true);
		theoryField.text = "";

		checkForshowRightMark ();
	}
}
