/*
 * One selectable entry in a question-type list. It shows a name and passes itself to a callback
 * when clicked, so the owner can read its QuestionType and set Selected.
 */
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class QuestionTypeView : MonoBehaviour {
	[SerializeField]
	private Text description;
	[SerializeField]
	private GameObject selectedView;
	[SerializeField]
	private Text selectedDescription;

	private CommonUtils.GenericCallbackWithData callback;

	public void SetData (string questionTypeName, MessageDataConstants.CourseQuestionType questionType, CommonUtils.GenericCallbackWithData selectCallback) {
		QuestionType = questionType;
		// Both labels get the same name, so the entry reads the same whether selected or not.
		description.text = selectedDescription.text = questionTypeName;
		callback = selectCallback;
	}

	public void OnSelect () {
		AudioObject.Instance.PlayButtonClick ();
		if (null != callback) {
			callback (this);
		}
	}

	public bool Selected {
		get {
			return selectedView.activeSelf;
		}

		set {
			selectedView.SetActive (value);
		}
	}

	public string QuestionTypeName {
		get {
			return description.text;
		}
	}

	/// <summary>
	/// Stays None until SetData is called.
	/// </summary>
	public MessageDataConstants.CourseQuestionType QuestionType { get; private set; } = MessageDataConstants.CourseQuestionType.None;
}
