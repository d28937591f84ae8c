/*
 * Fills a chat bubble for another player's message from a SingleChat or a GameChat. Both overloads
 * route through one routine that sets the sender name, the text and the formatted time. It then
 * sets the bubble height to the text's preferred height plus 55.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class OpponentsChatView : MonoBehaviour 
{
    [SerializeField]
    private Text senderNameText = null;

    [SerializeField]
    private Text sentTimeText = null;

    [SerializeField]
    private Text messageText = null;

    [SerializeField]
    private Transform bubbleDimension = null;

    private const int WINDOW_HEIGHT = 55;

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
        senderNameText.text = chatOwner.name;
        messageText.text = chatMessage;
        sentTimeText.text = Utilities.GetDateFormat(sentTime);

        ViewUtils.SetHeight(bubbleDimension, messageText.preferredHeight + WINDOW_HEIGHT);        
    }
}
