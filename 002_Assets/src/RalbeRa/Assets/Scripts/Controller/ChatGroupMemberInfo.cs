/*
 * One entry in a group's member list. SetData stores the member and their admin flag, shows "You"
 * for the local player, shows the admin label and loads the picture. ClickedOnMember passes the
 * stored member and flag to the shared ChatUserMenuPopup and shows it.
 */
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Messages;

public class ChatGroupMemberInfo : MonoBehaviour 
{
    [SerializeField]
    private Image memberDP = null;

    [SerializeField]
    private Text memberName = null;

    [SerializeField]
    private Text adminText = null;

    private PlayerChat playerChat;
    private bool isMe;
    private bool isAdmin;

    public void ClickedOnMember()
    {
        // SetData must have run first, since the popup reads the stored playerChat.
        ChatUserMenuPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ChatUserMenuPopup>(PopupLayer.Instance.Layer1);
        popup.SetSelectedPlayer(playerChat, isAdmin);
        popup.showPopup();
    }

    public void SetData(PlayerChat playerChat, bool isAdmin)
    {
        this.playerChat = playerChat;
        this.isAdmin = isAdmin;
        isMe = this.playerChat.playerId == PlayerInfo.Instance.playerId;
        memberName.text = isMe ? "You" : this.playerChat.name;
        adminText.gameObject.SetActive(this.isAdmin);

        ImageHandler.Instance.DownloadProfilePic(playerChat.playerId, playerChat.fbId, playerChat.profilePicType, memberDP);
    }
}
