/*
 * Menu popup for chats: New Group hides this popup, then asks BaseController to show the group
 * creation popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Messages;
using DG.Tweening;

public class ChatMenuPopup : BasePopup
{
    public void OnNewGroup()
    {
        hidePopup();
        BaseController.Instance.ShowCreateChatGroupPopup();
    }

    public void OnNewChat()
    {
    }
}
