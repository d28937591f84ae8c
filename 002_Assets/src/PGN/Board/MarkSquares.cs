/*
 * Lets the user pick one of five mark colours and toggle marks of that colour on board squares. A
 * slide-out panel opens from the button, from the keyboard shortcuts or from a colour shortcut,
 * and it switches the board's square-selection flag on or off. The colour handlers keep one
 * selected indicator lit and the other swatches dimmed. OnSquareSelect toggles the square under
 * the pointer in the current markColor. The clear methods remove marks and then notify
 * GameTableController that the selected squares changed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using CommonLib;
using Messages;

public class MarkSquaresButton : MonoBehaviour {

	[SerializeField]
	private Transform arrowUp, arrowDown;
	[SerializeField]
	private GameObject closedPanel, openedPanel;
	[SerializeField]
	private RectTransform watermark;
	[SerializeField]
	private GameObject greenSelected, blueSelected, yellowSelected, redSelected, magentaSelected;
	[SerializeField]
	private Image greenSquare, blueSquare, yellowSquare, redSquare, magentaSquare;

	/// <summary>
	/// Colour applied by OnSquareSelect; the white start value is replaced by green when Start
	/// selects green.
	/// </summary>
	Color markColor = Color.white;
	/// <summary>
	/// Alpha given to every unselected colour swatch, while SELECTED_ALPHA marks the one chosen
	/// swatch.
	/// </summary>
	const float DULL_ALPHA = 0.5f;
	const float SELECTED_ALPHA = 1f;

	/// <summary>
	/// Starts with the panel closed and green chosen without a sound. unselectAllMarks must run
	/// first: it leaves greenSelected inactive, so OnGreenClick's guard lets the selection through.
	/// </summary>
	void Start() {
		ShowMarkSquarePanel = false;
		unselectAllMarks();
		OnGreenClick(false);
	}

	/// <summary>
	/// Registers six Ctrl+Shift shortcuts. Each colour shortcut opens the panel before selecting
	/// its colour. The D combination goes through DeleteSquareMarksClick, so it plays the click
	/// sound and may open the delete popup.
	/// </summary>
	public void AddShortcuts() {
		List<ShortcutsLayer.ShortcutCallback> list = new List<ShortcutsLayer.ShortcutCallback>() {
			new ShortcutsLayer.ShortcutCallback() {
				callback = new CommonUtils.GenericCallback(()=> { ShowMarkSquarePanel = true; OnGreenClick(false); }),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.G},
				description = "Green Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback() {
				callback = new CommonUtils.GenericCallback(()=> { ShowMarkSquarePanel = true; OnBlueClick(false); }),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.B},
				description = "Blue Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback() {
				callback = new CommonUtils.GenericCallback(()=> { ShowMarkSquarePanel = true; OnYellowClick(false); }),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Y},
				description = "Yellow Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback() {
				callback = new CommonUtils.GenericCallback(()=> { ShowMarkSquarePanel = true; OnRedClick(false); }),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.R},
				description = "Red Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback() {
				callback = new CommonUtils.GenericCallback(()=> { ShowMarkSquarePanel = true; OnMagentaClick(false); }),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.P},
				description = "Pink Board Marking"
			},
			new ShortcutsLayer.ShortcutCallback() {
				callback = new CommonUtils.GenericCallback(()=> { DeleteSquareMarksClick(); }),
				keyCombinations = new List<KeyCode>() {KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D},
				description = "Delete Arrows"
			}

		};
		ShortcutsLayer.Instance.AddShortcutCallback(list);



	}
	/// <summary>
	/// Unregisters by key combination, so each list here must match the one given in AddShortcuts
	/// key for key.
	/// </summary>
	public void RemoveShortcuts() {
		List<List<KeyCode>> list = new List<List<KeyCode>>() {
			new List<KeyCode>{KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.G},
			new List<KeyCode>{KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.B},
			new List<KeyCode>{KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Y},
			new List<KeyCode>{KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.R},
			new List<KeyCode>{KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.P},
			new List<KeyCode>{KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.D},
		};
		ShortcutsLayer.Instance.RemoveShortcutCallback(list);
	}

	/// <summary>
	/// Choosing the colour that is already selected does nothing, not even the sound. Otherwise
	/// every swatch is reset and only this one is lit. The blue, yellow, red and magenta handlers
	/// below follow the same steps with their own fields and colour constant.
	/// </summary>
	public void OnGreenClick(bool playSound) {
		if (!greenSelected.activeSelf) {
			if (playSound) { AudioObject.Instance.PlayButtonClick(); }
			unselectAllMarks();
			greenSelected.SetActive(true);
			ViewUtils.SetAlpha(greenSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_GREEN;
		}
	}
	public void OnBlueClick(bool playSound) {
		if (!blueSelected.activeSelf) {
			if (playSound) { AudioObject.Instance.PlayButtonClick(); }
			unselectAllMarks();
			blueSelected.SetActive(true);
			ViewUtils.SetAlpha(blueSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_BLUE;
		}
	}
	public void OnYellowClick(bool playSound) {
		if (!yellowSelected.activeSelf) {
			if (playSound) { AudioObject.Instance.PlayButtonClick(); }
			unselectAllMarks();
			yellowSelected.SetActive(true);
			ViewUtils.SetAlpha(yellowSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_YELLOW;
		}
	}
	public void OnRedClick(bool playSound) {
		if (!redSelected.activeSelf) {
			if (playSound) { AudioObject.Instance.PlayButtonClick(); }
			unselectAllMarks();
			redSelected.SetActive(true);
			ViewUtils.SetAlpha(redSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_RED;
		}
	}
	public void OnMagentaClick(bool playSound) {
		if (!magentaSelected.activeSelf) {
			if (playSound) { AudioObject.Instance.PlayButtonClick(); }
			unselectAllMarks();
			magentaSelected.SetActive(true);
			ViewUtils.SetAlpha(magentaSquare, SELECTED_ALPHA);
			markColor = ValueConstants.COLOR_MAGENTA;
		}
	}
	/// <summary>
	/// Offers deletion only when the board reports at least one selected square; the popup is a
	/// singleton placed on Layer2 and slid to place 3. With none, a toast with duration argument 2
	/// is shown instead. The click sound plays in both cases.
	/// </summary>
	public void DeleteSquareMarksClick() {
		AudioObject.Instance.PlayButtonClick();
		if (Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>().squareNameList.Count > 0) {
			DeleteMarkBoardPopup deletePopup = PrefabHandler.Instance.getSingleTonPrefabs<DeleteMarkBoardPopup>(PopupLayer.Instance.Layer2);
			deletePopup.SlidePopup(3);
		    deletePopup.showPopup(0);
        } else {
			Toast.Instance.ShowToast("There are no Marked Squares to Delete", 2);
		}
	}

	/// <summary>
	/// Hides every selected indicator and dims every swatch to DULL_ALPHA; the colour handlers then
	/// light the chosen one.
	/// </summary>
	private void unselectAllMarks() {
		greenSelected.SetActive(false);
		blueSelected.SetActive(false);
		yellowSelected.SetActive(false);
		redSelected.SetActive(false);
		magentaSelected.SetActive(false);

		ViewUtils.SetAlpha(greenSquare, DULL_ALPHA);
		ViewUtils.SetAlpha(blueSquare, DULL_ALPHA);
		ViewUtils.SetAlpha(yellowSquare, DULL_ALPHA);
		ViewUtils.SetAlpha(redSquare, DULL_ALPHA);
		ViewUtils.SetAlpha(magentaSquare, DULL_ALPHA);
	}

	/// <summary>
	/// Toggles by reading the arrow's scale. The closed state leaves x at 1, so x &gt; 0 opens the
	/// panel. The open state sets x to -1, so the next click closes it.
	/// </summary>
	public void OnButtonClick() {
		AudioObject.Instance.PlayButtonClick();
		ShowMarkSquarePanel = arrowUp.localScale.x > 0;
	}

	/// <summary>
	/// Removes the mark from every listed square. A null list skips the loop, but deletePostProcess
	/// still runs.
	/// </summary>
	public void ClearAllMarkedSquares(List<Square> squaresList) {
		if (squaresList != null) {
			int totalSquares = squaresList.Count;
			for (int i = 0; i < totalSquares; i++) {
				squaresList[i].RemoveMarkedSquare();
			}
		}
		deletePostProcess();
	}

	/// <summary>
	/// Removes only marks whose SelectedSquareColor equals color under Color.Equals, which compares
	/// r, g, b and a exactly, so a mark that differs only in alpha is kept.
	/// </summary>
	public void ClearAllMarkedSquares(List<Square> squaresList, Color color) {
		if (squaresList != null) {
			int totalSquares = squaresList.Count;
			for (int i = 0; i < totalSquares; i++) {
				if (squaresList[i].SelectedSquareColor.Equals(color)) {
					squaresList[i].RemoveMarkedSquare();
				}
			}
		}
		deletePostProcess();
	}

	/// <summary>
	/// Reports a change of selected squares to GameTableController, passing null.
	/// </summary>
	private void deletePostProcess() {
		GameTableController.Instance.OnSelectedSquareChange(null);
	}

	/// <summary>
	/// Write-only. Opening mirrors both arrows with x scale -1, shows the opened panel and slides
	/// the watermark to x 0 over 0.2 seconds. Closing restores scale 1, shows the closed panel and
	/// slides the watermark to its own width. In both cases the board's square-selection flag takes
	/// the value.
	/// </summary>
	public bool ShowMarkSquarePanel {
		set {
			float watermarkXPlace = 0;
			if (value) {
				arrowUp.localScale = new Vector3(-1, 1, 1);
				arrowDown.localScale = new Vector3(-1, 1, 1);
				closedPanel.SetActive(false);
				openedPanel.SetActive(true);
			} else {
				arrowUp.localScale = new Vector3(1, 1, 1);
				arrowDown.localScale = new Vector3(1, 1, 1);
				closedPanel.SetActive(true);
				openedPanel.SetActive(false);
				watermarkXPlace = watermark.sizeDelta.x;
			}
			watermark.DOLocalMoveX(watermarkXPlace, 0.2f);
			Board.Instance.IsBoardSquareSelection = value;
		}
	}

	/// <summary>
	/// Converts the pointer from screen space into the parent's local space, looks up the square
	/// there and toggles its mark in markColor. If no square is found, only the sound plays.
	/// </summary>
	public void OnSquareSelect() {
		AudioObject.Instance.PlayButtonClick();
		Square selectedSquare = Board.Instance.GetSquareByPosition(transform.parent.InverseTransformPoint(Input.mousePosition));
		if (selectedSquare != null) {
			selectedSquare.ToggleSquareSelection(markColor);
		}
	}

}
