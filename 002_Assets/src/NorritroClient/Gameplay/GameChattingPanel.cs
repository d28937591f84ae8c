using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat with the opponents in a one-on-one game (IndividualGameViewHandler adds the chats, GameBottomBar opens it).
/// </summary>
public class GameChattingPanel : BasePopup {
	[SerializeField] private InputField chatInput;
	[SerializeField] private Text chatText;
	[SerializeField] private ScrollRect scroller;

	private int latestChatId;

	/// <summary>
	/// Adds a chat to the panel.
	/// </summary>
	public void AddChat (GameChat gameChat, bool scrollToEnd) {
		string owner = gameChat.chatOwner == null || gameChat.chatOwner.playerId == PlayerInfo.Instance.playerId ? "Me" : gameChat.chatOwner.name;
		if (chatText.text.Length > 0) {
			chatText.text += "\n";
		}
		chatText.text += owner + ": " + gameChat.chatMessage;
		if (gameChat.chatId > latestChatId) {
			latestChatId = gameChat.chatId;
		}
		if (scrollToEnd) {
			scroller.verticalNormalizedPosition = 0;
		}
		if (IsOpen) {
			markAsRead ();
		}
	}

	public override void showPopup (float autoCloseInSeconds = 0) {
		base.showPopup (autoCloseInSeconds);
		markAsRead ();
	}

	/// <summary>
	/// Raised when the Send button is clicked: sends the chat to the opponents.
	/// </summary>
	public void OnSendClick () {
		if (chatInput.text.Trim ().Length > 0) {
			AudioObject.Instance.PlayButtonClick ();
			// -1: opponents' chat
			GameTableController.Instance.OnSendGameChat (chatInput.text, -1);
			chatInput.text = "";
		}
	}

	private void markAsRead () {
		if (latestChatId > 0) {
			LocalStorageUtils.storeLocally (GameTableController.Instance.BoardID + "", latestChatId);
			GameTableController.Instance.UpdateGameChatNotification (latestChatId);
		}
	}
}
