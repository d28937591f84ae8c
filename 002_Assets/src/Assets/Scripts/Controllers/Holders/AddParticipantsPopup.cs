/*
 * Shows a selectable list of institution users and passes on the chosen player ids. They go either
 * to the server as a request to add them to a chat group, or to a callback the caller supplies.
 * Each SetData overload builds a player list from SQLConnection profiles and hands it to
 * refreshPlayers, which sorts it and binds it onto a pooled list of GroupSelectionRow views. Row
 * clicks, select-all and search all act on that same pooled list. After every change,
 * setSelectionMark recomputes the header checkbox from the rows whose GameObject is active, and
 * OnAddButtonClick reads that checkbox state to decide whether anything is selected.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AddParticipantsPopup : BasePopup {
    [SerializeField]
    Transform nonMembersParent;

    [SerializeField]
    GameObject rightMark, halfSelectionMark;

    [SerializeField]
    Text addText;

    List<GroupSelectionRow> nonMembersViewList = new List<GroupSelectionRow>();

    CommonUtils.GenericCallbackWithData selectionCallback;

    ChatGroup currentGroup;

    /// <summary>
    /// Group mode lists every profile of the group's institution whose playerId is not already in
    /// chatGroup.membersList. It also keeps the group so that OnAddButtonClick sends an
    /// AddUserToGroup for it.
    /// </summary>
    public void SetData(ChatGroup chatGroup, bool selectAll = false, string addText = "Add") {
        this.addText.text = addText;
        currentGroup = chatGroup;

        List<BasePlayer> membersList = new List<BasePlayer>();
        List<BasePlayer> nonMembersList = new List<BasePlayer>();

        int memberCount = chatGroup.membersList.Count;
        for (int i = 0; i < memberCount; i++) {
            membersList.Add(chatGroup.membersList[i]);
        }

        var allMembers = SQLConnection.Instance.GetUserProfilesList(chatGroup.institutionId, true, true, false);
        {
            int allMemberCount = allMembers.Count;
            for (int i = 0; i < allMemberCount; i++) {
                BasePlayer player = allMembers[i];
                bool isMember = false;
                // Linear scan of the copied member list, so N profiles and M members cost N×M
                // comparisons.
                for (int j = 0; j < memberCount; j++) {
                    if (membersList[j].playerId == player.playerId) {
                        isMember = true;
                        break;
                    }
                }
                if (!isMember) {
                    nonMembersList.Add(player);
                }
            }
        }

        refreshPlayers(nonMembersList, nonMembersViewList, nonMembersParent, selectAll);
    }

    /// <summary>
    /// Callback mode lists only profiles of the current institution whose ids appear in
    /// membersToShow, and the chosen ids go to callback on confirm. Ids in membersToShow that have
    /// no matching profile are skipped.
    /// </summary>
    public void SetData(List<long> membersToShow, CommonUtils.GenericCallbackWithData callback, bool selectAll = false, string addText = "Assign") {
        this.selectionCallback = callback;
        this.addText.text = addText;

        List<BasePlayer> nonMembersList = new List<BasePlayer>();

        var allMembers = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true, false);
        {
            foreach (var player in allMembers) {
                if (membersToShow.Contains(player.playerId)) {
                    nonMembersList.Add(player);
                }
            }
        }

        refreshPlayers(nonMembersList, nonMembersViewList, nonMembersParent, selectAll);
    }

    /// <summary>
    /// Reuses existing rows before creating new ones. With 3 rows and 5 players, rows 0–2 are
    /// rebound and 2 rows are fetched from PrefabHandler. With 5 rows and 3 players, rows 3–4 are
    /// cleared and deactivated. Every bound row starts selected or unselected according to
    /// selectAll.
    /// </summary>
    void refreshPlayers(List<BasePlayer> dataList, List<GroupSelectionRow> viewList, Transform parent, bool selectAll) {
        dataList.Sort(ViewUtils.SortUsers);

        int dataCount = dataList.Count;
        int viewCount = viewList.Count;

        for (int i = 0; i < viewCount && i < dataCount; i++) {
            viewList[i].SetData(dataList[i], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX);
            viewList[i].SelectGroup(selectAll);
        }

        int diff = dataCount - viewCount;
        if (diff > 0) {
            List<GroupSelectionRow> instanceList = PrefabHandler.Instance.getPrefabList<GroupSelectionRow>(diff, parent);
            for (int i = viewCount; i < dataCount; i++) {
                GroupSelectionRow sampleSelectionRow = instanceList[i - viewCount];
                sampleSelectionRow.transform.SetParent(parent, false);
                sampleSelectionRow.SetData(dataList[i], onRowSelection, GroupSelectionRow.OnlineCheckboxDisplay.CHECKBOX);
                sampleSelectionRow.SelectGroup(selectAll);
                viewList.Add(sampleSelectionRow);
            }
        } else {
            for (int i = dataCount; i < viewCount; i++) {
                viewList[i].ClearAll();
                viewList[i].gameObject.SetActive(false);
            }
        }
        setSelectionMark();
    }

    /// <summary>
    /// The argument is the clicked GroupSelectionRow itself, not a player. Its selection is flipped
    /// and the header mark is recomputed.
    /// </summary>
    void onRowSelection(object selectedPlayer) {
        GroupSelectionRow groupSelectionRow = (GroupSelectionRow)selectedPlayer;
        groupSelectionRow.SelectGroup(!groupSelectionRow.IsSelected);
        setSelectionMark();
    }

    public override void hidePopup(bool hardClose = false) {
        base.hidePopup(hardClose);
    }

    public void OnSearch(string searchString) {
        for (int i = 0, count = nonMembersViewList.Count; i < count; i++) {
            nonMembersViewList[i].OnSearchPlayer(searchString);
        }
    }

    /// <summary>
    /// The right mark shows only when every active row is selected. A click from that state
    /// deselects all active rows, and a click from the half or empty state selects them all.
    /// Inactive rows keep their selection.
    /// </summary>
    public void OnSelectAllClick() {
        AudioObject.Instance.PlayButtonClick();
        bool select = !rightMark.activeSelf;
        foreach (var item in nonMembersViewList) {
            if (item.gameObject.activeSelf) {
                item.SelectGroup(select);
            }
        }
        halfSelectionMark.SetActive(false);
        rightMark.SetActive(select);
    }

    /// <summary>
    /// The header has three states. Selected and unselected active rows together give the half
    /// mark, only selected rows give the right mark, and no selected or no active rows give
    /// neither. The loop stops as soon as both kinds are found.
    /// </summary>
    void setSelectionMark() {
        bool foundUnselected = false, foundSelected = false;
        foreach (var item in nonMembersViewList) {
            if (item.gameObject.activeSelf) {
                if (foundSelected && foundUnselected) {
                    break;
                }
                if (!foundSelected && item.IsSelected) {
                    foundSelected = true;
                } else if (!foundUnselected && !item.IsSelected) {
                    foundUnselected = true;
                }
            }
        }
        rightMark.SetActive(false);
        halfSelectionMark.SetActive(false);
        if (foundSelected && foundUnselected) {
            halfSelectionMark.SetActive(true);
        } else if (foundSelected) {
            rightMark.SetActive(true);
        }
    }

    /// <summary>
    /// Either mark means at least one active row is selected, so the error popup appears exactly
    /// when setSelectionMark found none.
    /// </summary>
    public void OnAddButtonClick() {
        if (!rightMark.activeSelf && !halfSelectionMark.activeSelf) {
            InformationPopup InformationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            InformationPopup.SetMessage("Error", "Please select one or more members to add", "Okay");
            InformationPopup.showPopup();
        } else {
            // Applies an empty search to every row before the selected ids are gathered from the
            // active rows.
            OnSearch("");
            List<long> selectedNonMembers = new List<long>();
            foreach (var item in nonMembersViewList) {
                if (item.gameObject.activeSelf && item.IsSelected) {
                    selectedNonMembers.Add(item.Player.playerId);
                }
            }

            // Both outputs can fire: first the callback if one was set, then the group request if
            // a group was set.
            selectionCallback?.Invoke(selectedNonMembers);

            if (currentGroup != null) {
                AddUserToGroup addUserToGroup = new AddUserToGroup();
                addUserToGroup.groupId = currentGroup.groupId;
                addUserToGroup.userIdList = selectedNonMembers;
                MessageHandler.Instance.SendMessage(addUserToGroup);
            }

            hidePopup();
        }
    }
}
