/*
 * A popup of actions on one chat group member. SetSelectedPlayer must run before the popup is
 * shown. It hides every action row, turns back on only the rows the local player may use for that
 * member, and sizes the popup to fit them. The stored player and admin flag are later read by the
 * button handlers. Each handler plays a click sound, then sends a request, opens another chat
 * screen, or opens a confirmation popup whose Yes callback sends a group message for
 * ChatController.CurrentChatGroup.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using DG.Tweening;

public class ChatUserMenuPopup : BasePopup 
{
    [SerializeField]
    private GameObject viewProfile = null;

    [SerializeField]
    private GameObject messageUser = null;

    [SerializeField]
    private GameObject removeUser = null;

    [SerializeField]
    private GameObject adminHandler = null;

    [SerializeField]
    private GameObject exitGroup = null;

    [SerializeField]
    private Text adminHandlerText = null;

    [SerializeField]
    private Image profilePic = null;

    [SerializeField]
    private Text userName = null;

    /// <summary>
    /// Height of the popup with no action rows; each visible row adds INCREMENT.
    /// </summary>
    private const int POPUP_HEIGHT = 156;
    private const int INCREMENT = 90;

    private PlayerChat selectedPlayer;
    private bool isPlayerAdmin;

    public void SetSelectedPlayer(PlayerChat player, bool isPlayerAdmin)
    {
        // The popup instance is reused, since callers get it through getSingleTonPrefabs. Hiding
        // every row first keeps actions for a previously chosen player from staying visible.
        clearAll();

        ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, profilePic);

        selectedPlayer = player;
        this.isPlayerAdmin = isPlayerAdmin;

        int height = 0;

        bool amIAdmin = ChatController.Instance.AmIGroupAdmin;
        bool isMe = selectedPlayer.playerId == PlayerInfo.Instance.playerId;  
        // True only when an institution is set and its default group is the group open now. Admin,
        // remove and exit actions are withheld in that group.
        bool isDefChat = GlobalData.Instance.CurrentInstitution != null && GlobalData.Instance.CurrentInstitution.defaultGroupId == ChatController.Instance.CurrentChatGroup.groupId;
        viewProfile.SetActive(true);
        height++;

        // For the local player, only View Profile and, outside the default group, Exit Group
        // appear. For others, Message always appears, and the admin toggle appears only if the
        // viewer is group admin outside the default group. Remove appears with it only when the
        // member is not already admin.
        if (isMe)
        {
            if (!isDefChat)
            {
                exitGroup.SetActive(true);
                height++;
            }
        }
        else
        {
            messageUser.SetActive(true);
            height++;

            if (amIAdmin && !isDefChat) {
                
                adminHandler.SetActive(true);
                height++;

                if (this.isPlayerAdmin == false)
                {
                    removeUser.SetActive(true);
                    height++;
                }
            }
        }

        // The label is set even when adminHandler stays hidden, so it always matches the stored
        // isPlayerAdmin.
        adminHandlerText.text = this.isPlayerAdmin ? "Demote from Admin" : "Make Group Admin";            
        userName.text = selectedPlayer.name;

        // Example: an admin viewing a non-admin member outside the default group sees 4 rows, so
        // the height is 156 + 4 * 90 = 516. The local player in the default group sees 1 row,
        // giving 246.
        resizePopup = new Vector2(popupSize.x, POPUP_HEIGHT + (height * INCREMENT));
    }

    private void clearAll()
    {
        viewProfile.SetActive(false);
        messageUser.SetActive(false);
        removeUser.SetActive(false);
        adminHandler.SetActive(false);
        exitGroup.SetActive(false);
    }

    public void OnViewProfile()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendViewProfileRequest(selectedPlayer.playerId);
        hidePopup();
    }

    public void OnMessageUser()
    {
        AudioObject.Instance.PlayButtonClick();        
        // An existing one-to-one group from the local SQL store is opened directly. Otherwise the
        // server is asked to start one under the current group's institution, and this popup stays
        // open.
        ChatGroup singleUserGroup = SQLConnection.Instance.GetSingleUserChatGroup(selectedPlayer.playerId);
        if (singleUserGroup != null)
        {
            ChatController.Instance.ChangeScreenToChatPanel(singleUserGroup);
            hidePopup();
        }
        else
        {
            BaseController.Instance.InitiateSingleChat(selectedPlayer.playerId, ChatController.Instance.CurrentChatGroup.institutionId);
        }
    }
    public void OnRemoveUser()
    {
        AudioObject.Instance.PlayButtonClick();

        string groupName = ChatController.Instance.CurrentChatGroup.groupName;
        string title = "Confirm?";
        // The placeholders <0> and <1> are filled with the member name and the current group name.
        string message = "Remove '<0>' from '<1>'?".Replace("<0>", selectedPlayer.name);
        message = message.Replace("<1>", groupName);

        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
        confirmation.SetMessage(title, message);
        // The callback reads CurrentChatGroup and selectedPlayer when Yes is pressed, not when the
        // confirmation is built. No closes only the confirmation and leaves this popup open.
        confirmation.SetCallback(new ConfirmationPopup.YesCallback(delegate()
            {
                RemoveUserFromGroup message1 = new RemoveUserFromGroup();
                message1.groupId = ChatController.Instance.CurrentChatGroup.groupId;
                message1.userId = selectedPlayer.playerId;
                MessageHandler.Instance.SendMessage(message1);

                confirmation.hidePopup();
                hidePopup();
            }), new ConfirmationPopup.NoCallback(confirmation.hidePopup));
        confirmation.showPopup();
    }

    public void OnAdminHandler()
    {
        AudioObject.Instance.PlayButtonClick();

        string title = "Confirm?";
        string message = (isPlayerAdmin ? "Demote from Admin" : "Make Group Admin") + "?";
        message = message.Replace("<0>", selectedPlayer.name);
        
        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
        confirmation.SetMessage(title, message);
        confirmation.SetCallback(new ConfirmationPopup.YesCallback(delegate()
            {
                // isPlayerAdmin comes from SetSelectedPlayer. An admin member gets a
                // RemoveUserAdmin message; anyone else gets MakeUserAdmin.
                if (isPlayerAdmin)
                {
                    RemoveUserAdmin message1 = new RemoveUserAdmin();
                    message1.groupId = ChatController.Instance.CurrentChatGroup.groupId;
                    message1.userId = selectedPlayer.playerId;
                    MessageHandler.Instance.SendMessage(message1);
                }
                else
                {
                    MakeUserAdmin message1 = new MakeUserAdmin();
                    message1.groupId = ChatController.Instance.CurrentChatGroup.groupId;
                    message1.userId = selectedPlayer.playerId;
                    MessageHandler.Instance.SendMessage(message1);
                }

                hidePopup();
                confirmation.hidePopup();
            }), new ConfirmationPopup.NoCallback(confirmation.hidePopup));
        confirmation.showPopup();
    }

    public void OnExitGroup()
    {
        AudioObject.Instance.PlayButtonClick();

        // ChatController handles the rest of leaving the group, and this popup is not hidden here.
        ChatController.Instance.OnExitGroupSelect();
    }
}
