/*
 * Shows one predefined chat message, replacing "<0>" with "We" when the player's team has more
 * than one member and "I" otherwise, and passes the displayed text to the callback when selected.
 */
using CommonLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using static GameTableController;

public class PredefinedChatRow : MonoBehaviour {
	[SerializeField] private Text predefinedChat;

	GenericCallbackWithData callbackWithData;

	public void SetData (string message, GenericCallbackWithData callbackWithData) {
		string replacement = GameTableController.Instance.MyTeamStrength > 1 ? "We" : "I";
		predefinedChat.text = message.Replace ("<0>", replacement);

		this.callbackWithData = callbackWithData;
	}

	public void OnChatSelect () {
		if (callbackWithData != null) {
			callbackWithData (predefinedChat.text);
		}
	}
}
