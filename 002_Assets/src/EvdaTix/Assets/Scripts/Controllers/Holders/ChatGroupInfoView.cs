/*
 * Shows a chat group's details: the participant count, add-participants controls for admins, an
 * exit button, and one ChatGroupMemberInfo row per member. Rows are pooled in memberInfoList.
 * SetData first hides them all through clearAll, then rebinds as many as it can and clones the
 * memberInfo template for the rest. The same admin and default-group check decides both what
 * SetData shows and whether OnAddParticipantsClicked acts.
 */
using Messages;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class ChatGroupInfoView : MonoBehaviour {
    [SerializeField]
    ScrollRect scroller;

    [SerializeField]
    Image groupIcon;

    [SerializeField]
    Text totalMembersText;

    [SerializeField]
    ChatGroupMemberInfo memberInfo;
    List<ChatGroupMemberInfo> memberInfoList = new List<ChatGroupMemberInfo>();

    [SerializeField]
    Image addParticipantsIcon, addParticipantsArrow;
    [SerializeField]
    Text addParticipantsText;

    [SerializeField]
    GameObject exitGroupButton;

    private ChatGroup currentChatGroup;

    public void SetData(ChatGroup chatGroup) {
        clearAll();
        currentChatGroup = chatGroup;

        int totalMembers = chatGroup.membersList.Count;

        // Adding is offered only to a group admin, and never for the current institution's default
        // group. With no current institution, every group qualifies.
        if (ChatController.Instance.AmIGroupAdmin &&
            (GlobalData.Instance.CurrentInstitution == null || chatGroup.groupId != GlobalData.Instance.CurrentInstitution.defaultGroupId)) {

            addParticipantsIcon.enabled = true;
            addParticipantsArrow.enabled = true;
            addParticipantsText.text = "Add Participants";

            totalMembersText.enabled = true;
            totalMembersText.text = "(" + totalMembers + " Participants)";
        } else {
            addParticipantsIcon.enabled = false;
            addParticipantsArrow.enabled = false;

            totalMembersText.enabled = false;

            // Without the add controls, the count moves into addParticipantsText so that it still
            // appears.
            addParticipantsText.text = "(" + totalMembers + " Participants)";
        }

        exitGroupButton.SetActive(GlobalData.Instance.CurrentInstitution == null || chatGroup.groupId != GlobalData.Instance.CurrentInstitution.defaultGroupId);

        // With 4 pooled rows and 6 members, rows 0–3 are rebound and 2 clones are made. With 6
        // rows and 4 members, only 4 rows are rebound and the other 2 stay hidden by clearAll.
        int viewCount = memberInfoList.Count;
        if (viewCount > totalMembers) {
            viewCount = totalMembers;
        }
        totalMembers -= viewCount;
        int pos = 0;
        ChatGroupMemberInfo currentUserView = null;
        for (int i = 0; i < viewCount; i++) {
            ChatGroupMemberInfo view = memberInfoList[i];
            view.SetData(chatGroup.membersList[pos], chatGroup.adminList.Contains(chatGroup.membersList[pos].playerId));
            view.gameObject.SetActive(true);
            // Each row moves to second-to-last among its siblings, so rows keep member order while
            // the last sibling stays at the end.
            view.transform.SetSiblingIndex(memberInfo.transform.parent.childCount - 2);

            if (chatGroup.membersList[i].playerId == PlayerInfo.Instance.playerId) {
                currentUserView = view;
            }

            pos++;
        }

        for (int i = 0; i < totalMembers; i++) {
            var instance = GameObject.Instantiate(memberInfo);
            instance.SetData(chatGroup.membersList[pos], chatGroup.adminList.Contains(chatGroup.membersList[pos].playerId));
            instance.transform.SetParent(memberInfo.transform.parent, false);
            instance.gameObject.SetActive(true);
            instance.transform.SetSiblingIndex(memberInfo.transform.parent.childCount - 2);
            memberInfoList.Add(instance);

            if (chatGroup.membersList[pos].playerId == PlayerInfo.Instance.playerId) {
                currentUserView = instance;
            }

            pos++;
        }

        // Moving the local player's row to that same slot at the end places it after every other
        // member row.
        if (currentUserView != null) {
            currentUserView.transform.SetSiblingIndex(memberInfo.transform.parent.childCount - 2);
        }
    }

    void OnDisable() {
        clearAll();
    }

    /// <summary>
    /// Resets the scroll position to 0 and hides the rows without destroying them, so SetData can
    /// reuse them.
    /// </summary>
    private void clearAll() {
        scroller.verticalNormalizedPosition = 0;
        for (int i = 0, count = memberInfoList.Count; i < count; i++) {
            memberInfoList[i].gameObject.SetActive(false);
        }
    }

    public void OnGroupIconClicked() {
    }

    public void OnAddParticipantsClicked() {
        if (ChatController.Instance.AmIGroupAdmin && (GlobalData.Instance.CurrentInstitution == null || currentChatGroup.groupId != GlobalData.Instance.CurrentInstitution.defaultGroupId)) {
            AudioObject.Instance.PlayButtonClick();
            ChatController.Instance.OnAddParticipants();
        }
    }

    public void OnExitGroupClicked() {
        AudioObject.Instance.PlayButtonClick();
        ChatController.Instance.OnExitGroupSelect();
    }
}
