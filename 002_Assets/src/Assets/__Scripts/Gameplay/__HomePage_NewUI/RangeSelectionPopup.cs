/*
 * Shows a header and a snap scroller of strings in a popup, and on OK passes the item and index
 * the scroller last reported to the caller's callback before hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RangeSelectionPopup : BasePopup
{

	[SerializeField] Transform	rangePanel;
	[SerializeField] Text rangeHeader;

	private SnapScroller			rangeScroller;
	private int 					currentSelectedIndex;
	private string					currentSelectedItem = "";
	private SnapScroller.SnapScrollerCallback	callbackWithData;

	public void SetData(string header, string currentSelection, List<string> dataList, SnapScroller.SnapScrollerCallback callback) {
		// Each call creates a new scroller instance under rangePanel.
		this.rangeScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(rangePanel);
		
		this.rangeScroller.SetData(dataList, delegate(string selectedItem, int selectedIndex) {
			currentSelectedItem = selectedItem;
			currentSelectedIndex = selectedIndex;
		}, null, 200f);
		this.rangeScroller.SelectValue(currentSelection);
		// The panel width follows the scroller's MaxWidth.
		ViewUtils.SetWidth(rangePanel, this.rangeScroller.MaxWidth);
		this.rangeHeader.text = header;

		this.callbackWithData = callback;
	}

	public void OnOkayClick () {
		AudioObject.Instance.PlayButtonClick();

		if (callbackWithData != null) {
			callbackWithData(currentSelectedItem, currentSelectedIndex);
		}
		hidePopup();
	}
}
