/*
 * Editor for a yes/no question with an optional rotated board. Two marks hold the chosen answer
 * and a third holds the rotation. AddPGNData saves the choice as two answers: the chosen one valid
 * and the other invalid. LoadQuestionData restores the choice from the first valid answer. A new
 * or cleared question has neither answer chosen, which ValidateInputs rejects.
 */
using UnityEngine;

using Messages;
using CommonLib;

public class YesNoQuestionWindow : BaseQuestionWindow {
	[SerializeField]	
	private GameObject noRightMark;
	[SerializeField]	
	private GameObject yesRightMark;
	[SerializeField]	
	private GameObject rotateRightMark;

	private void Awake () {
		noRightMark.SetActive (false);
		yesRightMark.SetActive (false);
		rotateRightMark.SetActive (false);
	}

	public override void SetBoard () {
		base.SetBoard ();
		Board.Instance.RotateBoard = rotateRightMark.activeSelf;
	}

	public override void LoadQuestionData (PGNLinkData questionData, bool setupBoard) {
		base.LoadQuestionData (questionData, setupBoard);
		// Rotation is applied to the board right away as well as to its mark.
		rotateBoard (questionData.RotateBoard);
		// Defaults to Yes when no stored answer is valid; otherwise the first valid answer
		// decides, so [("N", valid), ("Y", invalid)] gives No.
		bool isYesAnswer = true;
		var blockCourseAnswers = questionData.CourseAnswers;
		int total = blockCourseAnswers.Count;
		for (int i = 0; i < total; i++) {
			if (blockCourseAnswers [i].isValid) {
				isYesAnswer = "Y".Equals (blockCourseAnswers [i].moveNames);
				break;
			}
		}
		yesRightMark.SetActive(isYesAnswer);
		noRightMark.SetActive(!isYesAnswer);
	}

	public void OnRotateBoardClick () {
		AudioObject.Instance.PlayButtonClick ();
		rotateBoard (!rotateRightMark.activeSelf);
	}

	private void rotateBoard (bool rotate) {
		rotateRightMark.SetActive (rotate);
		Board.Instance.RotateBoard = rotate; 
	}

	public void OnYesClick () {
		AudioObject.Instance.PlayButtonClick ();
		yesRightMark.SetActive (true);
		noRightMark.SetActive (false);
	}

	public void OnNoClick () {
		AudioObject.Instance.PlayButtonClick ();
		noRightMark.SetActive (true);
		yesRightMark.SetActive (false);
	}

	public override string ValidateInputs () {
		string message = "";
		if (!yesRightMark.activeSelf && !noRightMark.activeSelf) {
			message = "Please select an Answer.";
		}

		return message;
	}

	public override void AddPGNData (PGNLinkData pgnData) {
		base.AddPGNData (pgnData);
		pgnData.RotateBoard = rotateRightMark.activeSelf;

		CourseAnswerVariation yesAnswer = new CourseAnswerVariation ();
		// With Yes chosen the saved list is [("Y", valid), ("N", invalid)]; with No it is [("N",
		// valid), ("Y", invalid)].
		yesAnswer.moveNames = yesRightMark.activeSelf ? "Y" : "N";
		yesAnswer.isValid = true;

		CourseAnswerVariation noAnswer = new CourseAnswerVariation ();
		noAnswer.moveNames = yesRightMark.activeSelf ? "N" : "Y";
		noAnswer.isValid = false;

		var courseAnswers = new System.Collections.Generic.List<CourseAnswerVariation> ();
		courseAnswers.Add (yesAnswer);
		courseAnswers.Add (noAnswer);
		pgnData.SetCourseAnswers<CourseAnswerVariation> (courseAnswers);
	}

	public override void ClearQuestion () {
		base.ClearQuestion ();
		rotateRightMark.SetActive (false);
		yesRightMark.SetActive (false);
		noRightMark.SetActive (false);
	}
}
