/*
 * Editor for a question with two typed answers, one for White and one for Black. They are stored
 * in the first answer's moveNames and moveNotations fields respectively.
 */
using UnityEngine;
using UnityEngine.UI;

using Messages;

public class RelativeValueQuestionWindow : BaseQuestionWindow {
	[SerializeField]
	private InputField whiteValue;
	[SerializeField]
	private InputField blackValue;

	private void Awake () {
		whiteValue.text = "";
		blackValue.text = "";
	}

	public override void LoadQuestionData (PGNLinkData questionData, bool setupBoard) {
		base.LoadQuestionData (questionData, setupBoard);
		whiteValue.text = questionData.FirstAnswer.moveNames;
		blackValue.text = questionData.FirstAnswer.moveNotations;
	}

	/// <summary>
	/// White is checked first, so when both fields are empty only the White message is returned.
	/// </summary>
	public override string ValidateInputs () {
		string message = "";
		if (whiteValue.text.Length == 0) {
			message = "Please enter White's Value.";
		} else if (blackValue.text.Length == 0) {
			message = "Please enter Black's Value.";
		}

		return message;
	}

	public override void AddPGNData (PGNLinkData pgnData) {
		base.AddPGNData (pgnData);
		// The single answer is always marked valid.
		pgnData.FirstAnswer = new CourseAnswerVariation {
			moveNames = whiteValue.text,
			moveNotations = blackValue.text,
			isValid = true
		};
	}

	public override void ClearQuestion () {
		base.ClearQuestion ();
		whiteValue.text = "";
		blackValue.text = "";
	}
}
