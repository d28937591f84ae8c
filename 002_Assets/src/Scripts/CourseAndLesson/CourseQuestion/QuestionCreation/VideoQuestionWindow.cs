/*
 * Editor for a video question. The URL is kept in the first answer's moveNames and is shown in the
 * board's video holder when loaded or when fetch is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

using Messages;
using CommonLib;

public class VideoQuestionWindow : BaseQuestionWindow {  
	[SerializeField]
	InputField urlInput;

	private void Awake () {
		ClearQuestion ();
	}

	public override void SetBoard () {
		base.SetBoard ();
		// Starts with an empty URL in the video holder.
		Board.Instance.SetVideoHolder ("", false, false);
	}

	public override void LoadQuestionData (PGNLinkData questionData, bool setupBoard) {
		base.LoadQuestionData (questionData, setupBoard);
		urlInput.text = questionData.FirstAnswer.moveNames;
		OnFetchVideoClick (false);
	}

	public void OnFetchVideoClick (bool playSound) {
		if (playSound) {
			AudioObject.Instance.PlayButtonClick ();
		}

		// The flag that controls the click sound is also passed as SetVideoHolder's last argument,
		// so loading saved data passes false for it.
		Board.Instance.SetVideoHolder (urlInput.text, false, playSound);
	}

	public override string ValidateInputs () {
		string message = "";
		if (urlInput.text.Length == 0) {
			message = "Please enter a Video URL.";
		}

		return message;
	}

	public override void AddPGNData (PGNLinkData pgnData) {
		base.AddPGNData (pgnData);
		CourseAnswerVariation userResponse = new CourseAnswerVariation ();
		userResponse.moveNames = urlInput.text;
		pgnData.FirstAnswer = userResponse;
	}

	public override void ClearQuestion () {
		base.ClearQuestion ();
		urlInput.text = "";
	}
}
