/*
 * Fills one chat row with the sender's name and the message, then stretches the message to its
 * preferred height and sizes the row to hold it.
 */
using UnityEngine;
using Messages;
using UnityEngine.UI;
using CommonLib;

public class ChatText : MonoBehaviour {

	[SerializeField]
	private Text senderName;
	[SerializeField]
	private Text message;

	public void SetChat(BasePlayer chatOwner, string chatMessage) {
		senderName.text = chatOwner.name;
		message.text = chatMessage;
		message.rectTransform.sizeDelta = new Vector2(message.rectTransform.sizeDelta.x, message.preferredHeight);
		// The row's height is the message's depth below the row top, plus its height, plus 10. A
		// message at y -30 with preferred height 40 gives 80.
		ViewUtils.SetHeight(transform, -message.transform.localPosition.y + message.preferredHeight + 10f);
	}
}
