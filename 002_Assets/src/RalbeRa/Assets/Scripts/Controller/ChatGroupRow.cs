/*
 * One row in the chat group list. SetData stores the group and sets its name and picture, and
 * UpdateLatestChat shows a preview of the newest chat, its time and the unread badge. A click
 * opens the stored group through ChatController unless the row is already selected.
 */
using CommonLib;
using UnityEngine;
using Messages;
using UnityEngine.UI;

public class ChatGroupRow : MonoBehaviour
{
    [SerializeField]
    private Image academyBG = null;

    [SerializeField]
    private Image globalBG = null;

    [SerializeField]
    private GameObject selectedImage = null;    

    [SerializeField]
    private Image displayPic = null;

    [SerializeField]
    private Text groupNameText = null;

    [SerializeField]
    private Text lastChatText = null;

    [SerializeField]
    private Text lastChatReceivedTimeText = null;

    [SerializeField]
    private GameObject unredMessageIcon = null;

    [SerializeField]
    private Text totalUnredMessagesText = null;

    private ChatGroup chatGroupData;

    public void SetData(ChatGroup chatGroup)
    {
        chatGroupData = chatGroup;

        // A one-to-one group shows the picture of the first member who is not the local player;
        // any other group shows the shared group image.
        if (chatGroupData.isSingleUser)
        {
            int membersCount = chatGroup.membersList.Count;
            PlayerChat player;
            for (int i = 0; i < membersCount; i++)
            {
                player = chatGroup.membersList[i];
                if (player.playerId != PlayerInfo.Instance.playerId)
                {
                    ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, displayPic);
                    break;
                }
            }
        }
        else
        {
            displayPic.sprite = CommonSprites.Instance.GroupProfilePic;
        }        

        groupNameText.text = chatGroupData.groupName;  
        academyBG.enabled = true;
        globalBG.enabled = false;
    }

    public void UpdateLatestChat(SingleChat singleChat)
    {
        // Type 1 chats show "owner: message", and type 9 shows the owner with fixed war-challenge
        // text. Any other type shows the message alone.
        string message = singleChat.chatOwner.name + ": " + singleChat.message;
        if (singleChat.chatType == 9) {
            message = singleChat.chatOwner.name + " : <Challenged a War>";            
        }
        else
        if (singleChat.chatType != 1) {
            message = singleChat.message;
        }
        lastChatText.text = message;
        lastChatReceivedTimeText.text = Utilities.GetDateFormat(singleChat.sentTime);

        UpdateUnreadMessageNotif();
    }

    public void UpdateUnreadMessageNotif()
    {
        // The count is read from the local SQL store on each call. At zero the badge is hidden and
        // its text emptied.
        int unreadMessages = SQLConnection.Instance.GetUnreadChatCount(chatGroupData.groupId);

        if (unreadMessages > 0) {
            unredMessageIcon.SetActive(true);
            totalUnredMessagesText.text = "" + unreadMessages;
        }
        else {
            unredMessageIcon.SetActive(false);
            totalUnredMessagesText.text = "";
        }
    }

    public long GroupID
    {
        get
        {
            // Returns 0 before SetData has stored a group.
            return(chatGroupData != null ? chatGroupData.groupId : 0);
        }
    }
    public void OnChatGroupClick()
    {
        OnChatGroupClick(true);
        TrackingUtility.Instance.LogEvent("OpensListOfChats", "ChatPopup");
    }

    public void OnChatGroupClick(bool playSound)
    {
        // An active selectedImage marks this group as already open, so repeat clicks do nothing.
        // The busy cursor is shown before ChatController switches screens.
        if (!selectedImage.activeSelf)
        {
            if (playSound)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            PopupLayer.Instance.ShowBusyCursor();
            ChatController.Instance.ChangeScreenToChatPanel(chatGroupData);
        }
    }

    public bool SelectRow
    {
        set
        {
            selectedImage.gameObject.SetActive(value);
        }
    }
}
