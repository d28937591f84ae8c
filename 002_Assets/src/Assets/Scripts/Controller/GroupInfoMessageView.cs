/*
 * Shows a group information message as plain text and sets its bubble height to the text's
 * preferred height plus a fixed 30-unit margin.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class GroupInfoMessageView : MonoBehaviour 
{   
    [SerializeField]
    private Text messageText = null;

    [SerializeField]
    private Transform bubbleDimension = null;

    private Messages.SingleChat chatData;
    private const int WINDOW_HEIGHT = 30;

    public void SetData(Messages.SingleChat chat)
    {
        chatData = chat;
        messageText.text = chatData.message;

        ViewUtils.SetHeight(bubbleDimension, messageText.preferredHeight + WINDOW_HEIGHT);
    }
}
