/*
 * Keeps a pool of answer views, reusing the serialized ones and cloning the first one when more
 * are needed. Visibility marks which views count: ClearAll hides every view, AddAnswerList and the
 * add button reactivate views through setAnswerData, and AnswerList reads back only active ones.
 * Each view gets the add, edit and delete handlers. After an add or edit, at most one view stays
 * editable, and AppendAnswer and CurrentAnswer act on that view. The optional callback runs after
 * an add or delete so the owner can resize its scroll area.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonLib;

public class NotationAnswerHolder : MonoBehaviour {
	/// <summary>
	/// Holds the serialized views plus any clones added later. Entry 0 is the template for cloning,
	/// so the list must not be empty when more views are needed.
	/// </summary>
	[SerializeField]
	private List<NotationAnswer> notationAnswerList;

	private CommonUtils.GenericCallback answerAddDeleteCallback;
	private bool isQuestion;

	public bool IsQuestion {
		set {
			isQuestion = value;
		}
	}

	public CommonUtils.GenericCallback AnswerAddDeleteCallback {
		set {
			answerAddDeleteCallback = value;
		}
	}

	/// <summary>
	/// Resets every serialized view to empty text and makes it active; it uses whatever isQuestion
	/// value was set before this runs.
	/// </summary>
	private void Awake () {
		int noOfAnswers = notationAnswerList.Count;

		for (int i = 0; i < noOfAnswers; i++) {
			setAnswerData (notationAnswerList [i], "");
		}
	}

	/// <summary>
	/// Fills the first min(answers, views) views in order and clones views for the rest; surplus
	/// views stay hidden by ClearAll. With 3 views and 2 answers, views 0 and 1 show and view 2
	/// stays hidden; with 1 view and 3 answers, two clones are added.
	/// </summary>
	public void  AddAnswerList (List<string> answerList) {
		ClearAll ();
		int totalAnswers = answerList.Count;
		int noOfAnswersPresent = notationAnswerList.Count;
		int minimumOfAnswer = totalAnswers < noOfAnswersPresent ? totalAnswers : noOfAnswersPresent;
		for (int i = 0; i < minimumOfAnswer; i++) {
			setAnswerData (notationAnswerList [i], answerList [i]);
		}

		//	Add More answer view if the there are more answers
		for (int j = noOfAnswersPresent; j < totalAnswers; j++) {
			NotationAnswer newAnswer = Instantiate (notationAnswerList [0]);
			newAnswer.transform.SetParent (notationAnswerList [0].transform.parent, false);
			notationAnswerList.Add (newAnswer);

			setAnswerData (newAnswer, answerList [j]);
		}
	}

	private void setAnswerData (NotationAnswer notationAnswer, string answerText) {
		// Moving each view to the end as it is filled keeps sibling order equal to fill order.
		notationAnswer.transform.SetAsLastSibling ();
		notationAnswer.gameObject.SetActive (true);
		notationAnswer.SetData (answerText, isQuestion, addClick, editClick, onDeleteClick);
	}

	public void AppendAnswer (string answerText) {
		int noOfAnswers = notationAnswerList.Count;
		for (int i = 0; i < noOfAnswers; i++) {
			if (notationAnswerList [i].gameObject.activeSelf && notationAnswerList [i].IsEditable) {
				notationAnswerList [i].AppendAnswer (answerText);
			}
		}
	}

	private void addClick () {
		// Clears editability first so that the new view, made editable below, is the only editable
		// one.
		makeAllNonEditable ();

		//	Instantiate a new Answer View and set data
		NotationAnswer newAnswer = Instantiate (notationAnswerList [0]);
		newAnswer.transform.SetParent (notationAnswerList [0].transform.parent, false);
		notationAnswerList.Add (newAnswer);

		setAnswerData (newAnswer, "");

		newAnswer.MakeAnswerEditable ();
		if (null != answerAddDeleteCallback) {
			answerAddDeleteCallback ();
		}
	}

	private void onDeleteClick (object deleteObject) {
		int noOfAnswers = notationAnswerList.Count;
		NotationAnswer deleteAnswer = (NotationAnswer)deleteObject;
		for (int i = 0; i < noOfAnswers; i++) {
			// After RemoveAt the next item shifts into index i, so i and the count are stepped
			// back to check it as well.
			if (notationAnswerList [i].Equals (deleteAnswer)) {
				Destroy (notationAnswerList [i].gameObject);
				notationAnswerList.RemoveAt (i);
				i--;
				noOfAnswers--;
			}
		}

		//	Recalculate Scroll System Height
		if (null != answerAddDeleteCallback) {
			answerAddDeleteCallback ();
		}
	}

	private void editClick () {
		makeAllNonEditable ();
	}

	/// <summary>
	/// Hidden pooled views are skipped, so leftovers from a longer earlier list never appear in the
	/// result.
	/// </summary>
	public List<string> AnswerList {
		get {
			List<string> answerList = new List<string> ();

			int noOfAnswers = notationAnswerList.Count;
			for (int i = 0; i < noOfAnswers; i++) {
				if (notationAnswerList [i].gameObject.activeSelf) {
					answerList.Add (notationAnswerList [i].Notation);
				}
			}

			return answerList;
		}
	}

	/// <summary>
	/// Returns the text of the first view that is both active and editable, or an empty string when
	/// there is none.
	/// </summary>
	public string CurrentAnswer {
		get {
			int noOfAnswers = notationAnswerList.Count;
			for (int i = 0; i < noOfAnswers; i++) {
				if (notationAnswerList [i].gameObject.activeSelf && notationAnswerList [i].IsEditable) {
					return notationAnswerList [i].Notation;
				}
			}

			return "";
		}
	}

	private void makeAllNonEditable () {
		int noOfAnswers = notationAnswerList.Count;
		for (int i = 0; i < noOfAnswers; i++) {
			notationAnswerList [i].MakeAnswerNonEditable ();
		}
	}

	public void ClearAll () {
		int noOfAnswers = notationAnswerList.Count;
		for (int i = 0; i < noOfAnswers; i++) {
			notationAnswerList [i].gameObject.SetActive (false);
		}
	}
}
