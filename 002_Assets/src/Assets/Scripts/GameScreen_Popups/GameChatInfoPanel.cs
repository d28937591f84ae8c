/*
 * Shows an availability notice from a game chat: the sender, the message, and an icon picked by
 * chat type. The panel's height is set to the message's preferred height plus a fixed allowance.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;

public class GameChatInfoPanel : MonoBehaviour {

	[SerializeField]
	private Text senderName;
	[SerializeField]
	private Text message;
	[SerializeField]
	private Image vacationIcon;
	[SerializeField]
	private Image iAmbackIcon;

	private GameChat infoChat;
	/// <summary>
	/// Added to the message's preferred height, so a 30-unit message gives a 75-unit panel.
	/// </summary>
	private const int BARE_PANEL_HEIGHT = 45;

	public void SetData(GameChat gameChat) {
		infoChat = gameChat;
		senderName.text = infoChat.chatOwner.name;
		message.text = infoChat.chatMessage;
		// Chat types other than OnVacation and Available leave both icons hidden.
		vacationIcon.enabled = infoChat.chatType == (int)MessageDataConstants.GameChatType.OnVacation;
		iAmbackIcon.enabled = infoChat.chatType == (int)MessageDataConstants.GameChatType.Available;
		RectTransform panel = (RectTransform)transform;
		Vector2 panelSize = panel.sizeDelta;
		panelSize.y = message.preferredHeight + BARE_PANEL_HEIGHT;
		panel.sizeDelta = panelSize;
	}	
}
