/*
 * A notation button that reports its text through a callback and shows its selection with an
 * image.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class NotationButton : MonoBehaviour {
	[SerializeField]
	private GameObject selectedImage;
	[SerializeField]
	private Text notationText;

	private CommonUtils.GenericCallbackWithData selectCallback;
	private bool canSelect;

	/// <summary>
	/// selectMe both sets the initial image and locks it: a button that starts selected never
	/// toggles on click, while one that starts unselected toggles.
	/// </summary>
	public void SetData (string notationValue, CommonUtils.GenericCallbackWithData callback, bool selectMe) {
		notationText.text = notationValue;
		selectCallback = callback;
		selectedImage.SetActive (selectMe);
		canSelect = !selectMe;
	}

	public void OnNotationSelect () {
		AudioObject.Instance.PlayButtonClick ();
		// The state is read before the callback because the callback may deselect this button; the
		// toggle then uses the earlier state.
		bool stateBeforeSelection = selectedImage.activeSelf;

		//	Call the callback
		if (null != selectCallback) {
			selectCallback (notationText.text);
		}

		//	Switch the image state only if the item can be selected and unselected
		if (canSelect) {
			selectedImage.SetActive (!stateBeforeSelection);
		}
	}

	public void Deselect () {
		selectedImage.SetActive (false);
	}

	public bool IsSelected {
		get {
			return selectedImage.activeSelf;
		}
	}

	public string NotationText {
		get {
			return notationText.text;
		}
	}
}
