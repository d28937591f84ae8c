using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeSelectionPopup : BasePopup {

	[SerializeField]
	RectTransform hourSelectionParent;
	[SerializeField]
	RectTransform minsSelectionParent;
	[SerializeField]
	Text panelHeader;
	[SerializeField]
	Text buttonText;

	// list of hours
	List<string> hourList = new List<string>();
	// list of mins
	List<string> minsList = new List<string>();

	// the hour scroller
	SnapScroller hourScroller;
	// the minutes scroller
	SnapScroller minsScroller;

	// storing the selected hour
	string selectedHour = "";
	// storing the selected minutes
	string selectedMins = "";

	// callback when button click
	CommonLib.CommonUtils.GenericCallback buttonClickCallback;

	protected override void Awake() {
		base.Awake();
		// creating the lists
		for(int i = 0; i <= 24; i++) {
			hourList.Add((i < 10 ? "0" : "") + i);
		}
		for(int i = 0; i <= 60; i++) {
			minsList.Add((i < 10 ? "0" : "") + i);
		}
		// creating the scrollers
		hourScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(hourSelectionParent);
		hourScroller.SetData(hourList, (string selectedItem, int selectedIndex) => {
			selectedHour = selectedItem;
		});
		minsScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(minsSelectionParent);
		minsScroller.SetData(minsList, (string selectedItem, int selectedIndex) => {
			selectedMins = selectedItem;
		});
	}

	/// <summary>
	/// Gets the selected hour.
	/// </summary>
	/// <value>The hour.</value>
	public string Hour { get { return selectedHour; } }

	/// <summary>
	/// Gets the selected mins.
	/// </summary>
	/// <value>The minutes.</value>
	public string Minutes { get { return selectedMins; } }

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="preselectHour">Preselect hour.</param>
	/// <param name="preselectMins">Preselect mins.</param>
	/// <param name="headerText">Header text.</param>
	/// <param name="buttonText">Button text.</param>
	/// <param name="buttonClickCallback">Button click callback.</param>
	public void SetData(string preselectHour, string preselectMins, string headerText = "Select Time Spent", string buttonText = "Okay", CommonLib.CommonUtils.GenericCallback buttonClickCallback = null) {
		hourScroller.SelectValue(preselectHour);
		minsScroller.SelectValue(preselectMins);
		this.panelHeader.text = headerText;
		this.buttonText.text = buttonText;
		this.buttonClickCallback = buttonClickCallback;
	}

	/// <summary>
	/// Raises the okay click event.
	/// </summary>
	public void OnOkayClick() {
		// playing sound when button is clicked
		AudioObject.Instance.PlayButtonClick();
		if(buttonClickCallback != null) {
			buttonClickCallback();
		} else {
			hidePopup();
		}
	}
}
