/*
 * Edits the text placed before or after a move. SetData fills the heading and the field, and
 * EnteredText keeps the text passed in until Save copies the field's text into it.
 */
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class PGNAddTextPopup : BasePopup {
	[SerializeField] private TMP_InputField textInput;
	[SerializeField] private TextMeshProUGUI moveNameText;

	string currentText = "";

	public void SetData (string text, bool isBefore, string moveName) {
		currentText = text;
		moveNameText.text = "Add Text " + (isBefore ? "Before" : "After") + " : <color=#F9DE77>" + moveName + "</color>";
		textInput.text = text;
	}

	public void OnSaveClick () {
		AudioObject.Instance.PlayButtonClick ();
		currentText = textInput.text;
		hidePopup ();
	}

	public string EnteredText { get { return currentText; } }
}
