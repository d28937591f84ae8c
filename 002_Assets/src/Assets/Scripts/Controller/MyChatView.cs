/*
 * Fills a chat bubble for a message sent by the local player, from either a SingleChat or a
 * GameChat. Both overloads pass the message, send time and owner to one shared routine, which sets
 * the texts and resizes the bubble.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class MyChatView : MonoBehaviour 
{
    [SerializeField]
    private Text sentTimeText = null;

    [SerializeField]
    private Text senderNameText = null;   

    [SerializeField]
    private Text messageText = null;

    [SerializeField]
    private Transform bubbleDimension = null;

    /// <summary>
    /// Serialized so each prefab can set its own margin, which is added to the text's preferred
    /// height.
    /// </summary>
    [SerializeField]
    private int WINDOW_HEIGHT = 45;

    public void SetData(Messages.SingleChat chat)
    {
        setData(chat.message, chat.sentTime, chat.chatOwner);
    }

    public void SetData(Messages.GameChat chat)
    {
        setData(chat.chatMessage, chat.sentTime, chat.chatOwner);
    }

    private void setData(string chatMessage, long sentTime, BasePlayer chatOwner)
    {
        messageText.text = chatMessage;
        sentTimeText.text = Utilities.GetDateFormat(sentTime);
        // senderNameText is optional; when it is assigned, messages from the local player are
        // labelled "You".
        if (senderNameText != null) {
            senderNameText.text = chatOwner.playerId == PlayerInfo.Instance.playerId ? "You" : chatOwner.name;
        }
        ViewUtils.SetHeight(bubbleDimension, messageText.preferredHeight + WINDOW_HEIGHT);
    }
}
