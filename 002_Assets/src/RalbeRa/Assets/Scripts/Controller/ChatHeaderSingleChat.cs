/*
 * Header shown above an open chat. In landscape, Awake hides the back button and pads the info
 * panel. LoadingChatWindow fills the name, the member summary and the image from a ChatGroup.
 * OnGroupInfoClicked reads ChatController.CurrentChatGroup and opens group info for group chats,
 * or requests the other member's profile for one-to-one chats.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class ChatHeaderSingleChat : MonoBehaviour 
{    
    [SerializeField]
    private GameObject backButton = null;

    [SerializeField]
    private GameObject infoPanel = null;

    [SerializeField]
    private Text groupNameText = null;

    [SerializeField]
    private Text groupMembersText = null;

    [SerializeField]
    private Image groupImage = null;

    private void Awake()   
    {
        if (GlobalData.Instance.IsLandscape)
        {
            backButton.SetActive(false);

            //LEFT PADDING 20
            RectTransform rectTransform = infoPanel.transform as RectTransform;
            // offsetMin sets the left and bottom offsets, so the panel gets 20 units on the left
            // and none at the bottom.
            rectTransform.offsetMin = new Vector2(20, 0);
        }
    }

    public void LoadingChatWindow(ChatGroup chatGroup)
    {
        groupNameText.text = chatGroup.groupName;

        int totalMembers = chatGroup.membersList.Count;
        if (chatGroup.isSingleUser == false)
        {
            // The name moves up to y = 15 to leave room for the member line; one-to-one chats keep
            // it at 0.
            ViewUtils.SetYPos(groupNameText.transform, 15);
            groupMembersText.gameObject.SetActive(true);

            // Lists up to 10 names in landscape and 4 otherwise, never more than the member count.
            int membersToShow = GlobalData.Instance.IsLandscape ? 10 : 4;

            membersToShow = totalMembers > membersToShow ? membersToShow : totalMembers; 

            bool pushIncrement = false;
            string membersText = "";
            // The local player takes no slot. If more members remain, the limit grows by one;
            // otherwise "You" is added at the end. Example: members A, Me, C, D, E, F in portrait
            // raise the limit from 4 to 5 and give "A, C, D, E". Members A, Me, B give "A, B,
            // You".
            for (int i = 0; i < membersToShow; i++)
            {
                if (chatGroup.membersList[i].playerId != PlayerInfo.Instance.playerId)
                {
                    membersText = membersText + chatGroup.membersList[i].name + ", ";
                }
                else
                if (membersToShow < totalMembers)
                {                    
                    membersToShow++;
                }
                else
                {
                    pushIncrement = true;
                }
            }
            if (pushIncrement)
            {
                membersText = membersText + "You";
            }
            else
            {
                // Drops the trailing ", " left by the last name.
                membersText = membersText.Substring(0, membersText.Length-2);
            }
            groupMembersText.text = membersText;

            // Group chats use the shared group image; one-to-one chats load the other member's
            // picture below.
            groupImage.sprite = CommonSprites.Instance.GroupProfilePic;
        }
        else
        {
            ViewUtils.SetYPos(groupNameText.transform, 0);
            groupMembersText.gameObject.SetActive(false);
            //SINGLE USER CHAT GROUP
            PlayerChat player;
            for (int i = 0; i < totalMembers; i++)
            {
                player = chatGroup.membersList[i];
                if (player.playerId != PlayerInfo.Instance.playerId)
                {
                    ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, groupImage);
                    break;
                }
            }
        }
    }

    public void OnGroupInfoClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        if (ChatController.Instance.CurrentChatGroup.isSingleUser == false)
        {
            ChatController.Instance.ChangeScreenToGroupInfo(true);
        }
        else
        {
            // Stays 0 if no member other than the local player is found, and then no profile
            // request is sent.
            long playerId = 0;
            int membersCount = ChatController.Instance.CurrentChatGroup.membersList.Count;
            for (int i = 0; i < membersCount; i++)
            {
                if (ChatController.Instance.CurrentChatGroup.membersList[i].playerId != PlayerInfo.Instance.playerId)
                {
                    playerId = ChatController.Instance.CurrentChatGroup.membersList[i].playerId;
                    break;
                }
            }
            if (playerId > 0)
            {
                BaseController.Instance.SendViewProfileRequest(playerId);
            }
        }        

        TrackingUtility.Instance.LogEvent("OpensListOfParticipants", "ChatPopup");
    }

    public void OnBackButtonClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        ChatController.Instance.OnBackButtonClicked();
    }
}
