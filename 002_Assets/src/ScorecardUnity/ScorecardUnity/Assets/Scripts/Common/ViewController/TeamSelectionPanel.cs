/*
 * Fills a reusable list of GroupSelectionRow items with chat groups, player profiles, generated
 * computer levels or other institutions, marks one choice as selected and reports it through a
 * SelectionChangeCallback. SetData picks the data source from the PanelListType, hides the old
 * rows, then hands the data to setChatGroupData or setPlayerListData. Those methods refill pooled
 * rows before creating new ones and track the selected row. onGroupSelection highlights the rows
 * that match and, through sendSelectionCallback, passes on either the row's Player or its
 * ChatGroup. For OtherAcademyList, SetData returns early and the rows are filled later by
 * OnAllInstitutionsResponse.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamSelectionPanel : MonoBehaviour
{
    /// <summary>
    /// Parent transform under which PrefabHandler creates any extra rows.
    /// </summary>
    [SerializeField] Transform listHolder;
    /// <summary>
    /// Shown only when the list being filled is empty; its text comes from SetData's emptyListText.
    /// </summary>
    [SerializeField] Text comingSoonText;

    private PanelListType listType = PanelListType.AllGroupsAndFriends;

    /// <summary>
    /// Kept in a field so OnAllInstitutionsResponse, which arrives after SetData has returned, can
    /// still preselect the same ID.
    /// </summary>
    private long initialSelectGroupID;
    /// <summary>
    /// Pool of rows that are hidden and reused rather than destroyed; after refestOnlineUsers its
    /// order also matches the on-screen order.
    /// </summary>
    private List<GroupSelectionRow> groupRowList = new List<GroupSelectionRow>();
    /// <summary>
    /// isSingleOpponent is always passed as false by this panel.
    /// </summary>
    public delegate void SelectionChangeCallback(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent);
    private GroupSelectionRow selectedGroup;
    private SelectionChangeCallback selectionChange;
    /// <summary>
    /// True while SetData is running; forwarded as isFromShowingView so setup-time selections can
    /// be told apart from user taps.
    /// </summary>
    private bool isFromSetData;
    /// <summary>
    /// When true, rows carry players, IDs are compared by playerId and the callback receives the
    /// Player instead of the ChatGroup.
    /// </summary>
    private bool isSinglePlayerList;
    public enum PanelListType
    {
        OnlyAcademyGroups,
        OnlyGlobalGroups,
        AllGroups,
        OnlyAcademyFriends,
        OnlyGlobalFriends,
        AllFriends,
        AcademyGroupsAndFriends,
        GlobalGroupsAndFriends,
        AllGroupsAndFriends,
        OnlyCoaches,
        ComputerLevel,
        OtherAcademyList
    }

    public void SetData(PanelListType listType, SelectionChangeCallback selectionCallback, long selectedGroupID, ChatGroup myProfileGroup = null, string emptyListText = "Coming Soon")
    {
        comingSoonText.text = emptyListText;
        initialSelectGroupID = selectedGroupID;
        this.listType = listType;
        isFromSetData = true;
        selectionChange = selectionCallback;
        // Must run before the switch, because clearAll resets isSinglePlayerList and selectedGroup
        // and the friend cases set the flag again.
        clearAll();
        List<ChatGroup> finalList = new List<ChatGroup>();
        List<BasePlayer> onlyFriendsList = new List<BasePlayer>();
        // Passed as the minimum profile level to each GetChatGroupList call that takes it.
        int minimumAcceptedProfileLevel = 4;

        switch (this.listType)
        {
            case PanelListType.OnlyAcademyGroups:
                // These three group cases differ only in the institution argument: the current
                // institution, 0 or -1.
                finalList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID, minimumAcceptedProfileLevel);
                break;
            case PanelListType.OnlyGlobalGroups:
                finalList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, 0, minimumAcceptedProfileLevel);
                break;
            case PanelListType.AllGroups:
                finalList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, -1, minimumAcceptedProfileLevel);
                break;
            case PanelListType.OnlyAcademyFriends:
                onlyFriendsList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, false, false);
                isSinglePlayerList = true;
                break;
            case PanelListType.OnlyGlobalFriends:
                onlyFriendsList = SQLConnection.Instance.GetUserProfilesList(0, true, true, false);
                isSinglePlayerList = true;
                break;
            // Friends come back here as single-user chat groups, so isSinglePlayerList stays false
            // and rows are matched by groupId.
            case PanelListType.AllFriends: 
                finalList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlySingleUserGroup);
                break;
            case PanelListType.AllGroupsAndFriends: 
                finalList = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.AllGroups, -1, minimumAcceptedProfileLevel);
                break;
            case PanelListType.OnlyCoaches:
                onlyFriendsList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, false, true, false);
                isSinglePlayerList = true;
                break;
            case PanelListType.ComputerLevel:
                // Builds ten placeholder groups; for i = 3 the group is named "Level - 3" with
                // groupId -3.
                for(int i = 1; i <= 10; i++)
                {
                    ChatGroup cg = new ChatGroup();
                    cg.groupName = "Level - " + i;
                    cg.groupId = -i;
                    cg.institutionId = GlobalData.Instance.CurrentInstitutionID;
                    finalList.Add(cg);
                }
                break;
            case PanelListType.OtherAcademyList:
                // Returns before rows are filled and leaves isFromSetData true;
                // OnAllInstitutionsResponse fills the list later and resets the flag.
                return;
        }

        if (myProfileGroup != null)
        {
            // Inserted at index 0 so the caller's own profile group becomes the first row.
            finalList.Insert(0, myProfileGroup);
        }

        // A nonempty group list wins; otherwise the player list is used, and if that is also empty
        // setPlayerListData shows comingSoonText.
        if(finalList.Count > 0)
        {
            setChatGroupData(finalList, initialSelectGroupID);
        }
        else
        {
            setPlayerListData(onlyFriendsList, initialSelectGroupID);
        }

        if(selectedGroup != null)
        {
            // Runs while isFromSetData is still true, so the callback it sends is flagged as
            // coming from setup.
            onGroupSelection(selectedGroup);
        }

        isFromSetData = false;
    }

    /// <summary>
    /// Turns every institution except the current one into a ChatGroup keyed by its defaultGroupId
    /// and fills the rows with them.
    /// </summary>
    public void OnAllInstitutionsResponse(AllInstitutionResponse allInstitution)
    {
        List<ChatGroup> finalList = new List<ChatGroup>();
        int institutionCount = allInstitution.institutionList.Count;
        for (int i = 0; i < institutionCount; i++)
        {
            Institution institute = allInstitution.institutionList[i];
            if (institute.institutionId != GlobalData.Instance.CurrentInstitutionID)
            {
                ChatGroup cg = new ChatGroup();
                cg.isSingleUser = false;
                cg.groupId = institute.defaultGroupId;
                cg.groupName = institute.institutionName;
                finalList.Add(cg);
            }
        }

        // When no other institution is left, the rows are not touched and comingSoonText keeps its
        // earlier state.
        if (finalList.Count > 0)
        {
            setChatGroupData(finalList, initialSelectGroupID);
        }
        if (selectedGroup != null)
        {
            // Passes false so no callback fires here; ShowingView can report the selection later.
            onGroupSelection(selectedGroup, false);
        }

        isFromSetData = false;
    }

    /// <summary>
    /// Refills pooled rows first and creates only the shortfall; with 3 pooled rows and 5 groups,
    /// rows 0 to 2 are refilled and 2 new rows are appended. With fewer groups than rows, the extra
    /// rows stay hidden by clearAll.
    /// </summary>
    private void setChatGroupData(List<ChatGroup> chatGroups, long selectedGroupID)
    {
        comingSoonText.gameObject.SetActive(chatGroups.Count <= 0);
        int groupCount = groupRowList.Count;
        int chatGroupsCount = chatGroups.Count;
        int remainingItemsCount = chatGroupsCount - groupCount;

        for (int i = 0; i < groupCount && i < chatGroupsCount; i++)
        {
            GroupSelectionRow row = groupRowList[i];
            row.SetData(chatGroups[i], new CommonUtils.GenericCallbackWithData(onGroupSelection));
            row.gameObject.SetActive(true);

            // A later row with the same ID overrides an earlier match.
            if (chatGroups[i].groupId == selectedGroupID)
            {
                selectedGroup = row;
            }
        }

        if (remainingItemsCount > 0)
        {
            List<GroupSelectionRow> tempChatGropRows = PrefabHandler.Instance.getPrefabList<GroupSelectionRow>(remainingItemsCount, listHolder);

            for (int i = 0; i < remainingItemsCount; i++)
            {
                GroupSelectionRow row = tempChatGropRows[i];
                row.SetData(chatGroups[groupCount + i], new CommonUtils.GenericCallbackWithData(onGroupSelection));
                row.gameObject.SetActive(true);
                groupRowList.Add(row);

                if (chatGroups[groupCount + i].groupId == selectedGroupID)
                {
                    selectedGroup = row;
                }
            }
        }

        // Falls back first to the default chat group if the list holds it, and otherwise to the
        // first visible row.
        if(selectedGroup == null)
        {
            ChatGroup defaultGroup = SQLConnection.Instance.GetDefaultChatGroup();

            // Contains checks the list with ChatGroup's own equality, while the row search below
            // matches by groupId.
            if(defaultGroup != null && chatGroups.Contains(defaultGroup))
            {
                int count = groupRowList.Count;
                for(int i = 0; i < count; i++)
                {
                    if(groupRowList[i].ChatGroup.groupId == defaultGroup.groupId)
                    {
                        selectedGroup = groupRowList[i];
                        break;
                    }
                }
            }
            else
            {
                int count = groupRowList.Count;
                for (int i = 0; i < count; i++)
                {
                    //After setting 0 active each or clearing before setting new list, there were empty rows at the bottom
                    //This is to handle the displaying empty rows.
                    if (groupRowList[i].gameObject.activeSelf)
                    {
                        selectedGroup = groupRowList[i];
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same reuse-then-create scheme as setChatGroupData, but rows get players with an online
    /// indicator and are matched by playerId.
    /// </summary>
    private void setPlayerListData(List<BasePlayer> playerList, long selectedGroupID)
    {
        comingSoonText.gameObject.SetActive(playerList.Count <= 0);
        int groupCount = groupRowList.Count;
        int playerListCount = playerList.Count;
        int remainingItemsCount = playerListCount - groupCount;

        for (int i = 0; i < groupCount && i < playerListCount; i++)
        {
            GroupSelectionRow row = groupRowList[i];
            row.SetData(playerList[i], new CommonUtils.GenericCallbackWithData(onGroupSelection), GroupSelectionRow.OnlineCheckboxDisplay.ONLINE);
            row.gameObject.SetActive(true);

            if (playerList[i].playerId == selectedGroupID)
            {
                selectedGroup = row;
            }
        }

        if (remainingItemsCount > 0) 
        {
            List<GroupSelectionRow> tempChatGropRows = PrefabHandler.Instance.getPrefabList<GroupSelectionRow>(remainingItemsCount, listHolder);

            for (int i = 0; i < remainingItemsCount; i++)
            {
                GroupSelectionRow row = tempChatGropRows[i];
                row.SetData(playerList[groupCount + i], new CommonUtils.GenericCallbackWithData(onGroupSelection), GroupSelectionRow.OnlineCheckboxDisplay.ONLINE);
                row.gameObject.SetActive(true);
                groupRowList.Add(row);

                if (playerList[groupCount + i].playerId == selectedGroupID)
                {
                    selectedGroup = row;
                }
            }
        }

        // Applies whatever online list GetOnlineUsers returns now; refressOnlineUserCallback feeds
        // any later list through the same reordering.
        refestOnlineUsers(GlobalData.Instance.GetOnlineUsers(refressOnlineUserCallback));

        // Picks the first visible row because players have no default-group fallback.
        if (selectedGroup == null)
        {
            int count = groupRowList.Count;
            for (int i = 0; i < count; i++)
            {
                //After setting 0 active each or clearing before setting new list, there were empty rows at the bottom
                //This is to handle the displaying empty rows.
                if (groupRowList[i].gameObject.activeSelf)
                {
                    selectedGroup = groupRowList[i];
                    break;
                }
            }
        }
    }

    private void refressOnlineUserCallback(object userListObject)
    {
        refestOnlineUsers((OnlineUserList)userListObject);
    }

    /// <summary>
    /// Moves visible rows whose player is online to the top, both in groupRowList and in sibling
    /// order. With rows A, B, C and only C online, C moves from index 2 to 0, giving C, A, B.
    /// Hidden rows, rows without a player and offline players are marked offline.
    /// </summary>
    private void refestOnlineUsers(OnlineUserList onlineUserList)
    {
        if (onlineUserList != null)
        {
            int count = groupRowList.Count;
            int onlineCount = 0;

            for (int i = 0; i < count; i++)
            {
                if (groupRowList[i].gameObject.activeSelf && groupRowList[i].Player != null && onlineUserList.onlineUserList.Contains(groupRowList[i].Player.playerId))
                {
                    GroupSelectionRow row = groupRowList[i];
                    // The moved row goes to index onlineCount, which is never after i, so the rows
                    // between shift down by one and none are skipped or visited twice.
                    groupRowList.Remove(row);
                    groupRowList.Insert(onlineCount, row);
                    row.Online = true;
                    row.transform.SetSiblingIndex(onlineCount++);
                }
                else
                {
                    groupRowList[i].Online = false;
                }
            }
        }
    }

    /// <summary>
    /// Handler given to each row, so a tap always sends the selection callback.
    /// </summary>
    private void onGroupSelection(object selectObject)
    {
        onGroupSelection(selectObject, true);
    }

    private void onGroupSelection(object selectObject, bool sendCallback)
    {
        selectedGroup = (GroupSelectionRow)selectObject;
        int count = groupRowList.Count;
        long currentGroupId;

        // Every row whose ID equals the chosen one is selected and all others are unselected, so
        // duplicate IDs light up together.
        if (isSinglePlayerList)
        {
            currentGroupId = selectedGroup.Player.playerId;
            for (int i = 0; i < count; i++)
            {
                if (currentGroupId != groupRowList[i].Player.playerId)
                {
                    groupRowList[i].UnselectGroup();
                }
                else
                {
                    groupRowList[i].SelectGroup();
                }
            }
        }
        else
        {
            currentGroupId = selectedGroup.ChatGroup.groupId;
            for (int i = 0; i < count; i++)
            {
                if (currentGroupId != groupRowList[i].ChatGroup.groupId)
                {
                    groupRowList[i].UnselectGroup();
                }
                else
                {
                    groupRowList[i].SelectGroup();
                }
            }
        }

        if (sendCallback)
        {
            // Passes isFromSetData, so only a selection made during SetData is flagged as not from
            // the user.
            sendSelectionCallback(isFromSetData);
        }
    }

    public void SelectAcademy()
    {
    }

    public void SelectGlobal()
    {
    }

    public void SelectBoth()
    {
    }

    /// <summary>
    /// Resends the current selection flagged as coming from the view being shown.
    /// </summary>
    public void ShowingView()
    {
        sendSelectionCallback(true);
    }

    private void sendSelectionCallback(bool isFromShowingView)
    {
        // Nothing is sent when no row is selected or no callback was supplied to SetData.
        if(selectedGroup != null && selectionChange != null)
        {
            object toSendObject;
            if(isSinglePlayerList)
            {
                toSendObject = selectedGroup.Player;
            }
            else
            {
                toSendObject = selectedGroup.ChatGroup;
            }
            selectionChange?.Invoke(toSendObject, isFromShowingView, isSinglePlayerList, false);
        }
    }

    /// <summary>
    /// Hides rows but keeps them in groupRowList so the fill methods can reuse them.
    /// </summary>
    private void clearAll()
    {
        int count = groupRowList.Count;

        for (int i = 0; i < count; i++)
        {
            groupRowList[i].gameObject.SetActive(false);
        }
        isSinglePlayerList = false;
        selectedGroup = null;
    }
}
