/*
 * Menu button whose disabled state is the visibility of an icon; an enabled click plays the click
 * sound, then runs the assigned callback if one was set, or else opens the table's game menu.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using static Scene0Controller;
using static GameTableController;
using static PlayNonStopHandler;

public class GameMenuButton : MonoBehaviour {

	[SerializeField] private GameObject disabledIcon;
	[SerializeField] private GameObject notifIcon;
	[SerializeField] private Text notifText;
	CommonUtils.GenericCallback clickCallback;
	public CommonUtils.GenericCallback ClickCallback { set { clickCallback = value; } }

	private void Awake () {
		DisableButton (false);
		notifIcon.SetActive (false);
	}

	public void DisableButton (bool disable = true) {
		disabledIcon.SetActive (disable);
	}

	public void OnGameMenuClick () {
		// The icon's own active flag is the disabled state, so clicks are ignored while it shows.
		if (!disabledIcon.activeSelf) {
			AudioObject.Instance.PlayButtonClick ();
			if (clickCallback != null) {
				clickCallback ();
				return;
			}
			GameTableController.Instance.ShowGameMenu ();
		}
	}
}
