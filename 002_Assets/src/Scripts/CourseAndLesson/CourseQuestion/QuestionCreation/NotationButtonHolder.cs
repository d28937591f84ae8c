/*
 * Lays out one NotationButton per notation name, reusing serialized buttons and cloning the first
 * one for extras, and routes clicks back to the caller. In single-selection mode the holder clears
 * every button after the callback. The clicked button then sets itself from its own pre-click
 * state. So clicking an unselected button leaves only that button selected, and clicking the
 * selected one leaves none selected.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonLib;

public class NotationButtonHolder : MonoBehaviour {
	[SerializeField]
	private List<NotationButton> buttonList;

	private CommonUtils.GenericCallbackWithData selectCallback;
	private bool singleButtonSelection;

	/**
	 * Called initially to set the Notation Buttons
	 */
	public void SetNotationList (string[] notationNameList, CommonUtils.GenericCallbackWithData selectCallback, bool singleSelection) {
		this.selectCallback = selectCallback;
		singleButtonSelection = singleSelection;

		int noOfItemsPresent = buttonList.Count;
		int noOfButtonsRequired = notationNameList.Length;
		// Buttons beyond the name count keep their old data; at least one button must exist if
		// clones are needed.
		int minimumNoOfButtons = noOfItemsPresent < noOfButtonsRequired ? noOfItemsPresent : noOfButtonsRequired;
		for (int i = 0; i < minimumNoOfButtons; i++) {
			// Passing !singleButtonSelection makes buttons start selected and fixed in
			// multi-selection mode, and start unselected and toggleable in single-selection mode.
			buttonList [i].SetData (notationNameList [i], onButtonSelect, !singleButtonSelection);
		}

		//	Add More Buttons if the there are more answers
		for (int j = noOfItemsPresent; j < noOfButtonsRequired; j++) {
			NotationButton newButton = Instantiate (buttonList [0]);
			newButton.transform.SetParent (buttonList [0].transform.parent, false);
			newButton.SetData (notationNameList [j], onButtonSelect, !singleButtonSelection);
			buttonList.Add (newButton);
		}
	}

	private void onButtonSelect (object selectedText) {
		//	Give Control back to caller for validations and modifications
		if (null != selectCallback) {
			selectCallback (selectedText);
		}

		//	If its single selection make the other buttons dselected
		if (singleButtonSelection) {
			int noOfButtons = buttonList.Count;
			for (int i = 0; i < noOfButtons; i++) {
				buttonList [i].Deselect ();
			}
		}
	}

	/// <summary>
	/// Returns the texts of the selected buttons in list order.
	/// </summary>
	public List<string> SelectedButtonList {
		get {
			List<string> selectedButtonList = new List<string> ();
			int noOfButtons = buttonList.Count;
			for (int i = 0; i < noOfButtons; i++) {
				if (buttonList [i].IsSelected) {
					selectedButtonList.Add (buttonList [i].NotationText);
				}
			}

			return selectedButtonList;
		}
	}
}
