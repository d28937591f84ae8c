/*
 * Shows a set of players as selectable rows in a grid, reusing the row views in playersList and
 * cloning the first one when more rows are needed. Rows are filled either from the profile query
 * (SetCoachList, SetUserData via ShowList) or from a chat group's non-coach members
 * (SetGroupData), which also stores the callback that the rows and the select-all control report
 * to. HandleCheckbox derives the select-all mark from the active rows. GetSelectedIDs adds the
 * selected active rows' ids to a caller's list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;

public class CoachingSelectedGroupView : MonoBehaviour
{
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private Text headerText;
    [SerializeField] private RectTransform panelSize;
    [SerializeField] private List<CoachingSelectingUserView> playersList;
    [SerializeField] private GameObject halfSelectionMark;
    [SerializeField] private GameObject selectAllRightMark;

    private ChatGroup chatGroup;
    private CoachingSelectingUserView.UserSelectCallback playerSelectionChangeCallback;

    private void Awake()
    {
        if (GlobalData.Instance.IsLandscape && gridLayout != null)
        {
            gridLayout.padding.left = 10;
            gridLayout.padding.right = 10;
            gridLayout.childAlignment = TextAnchor.UpperLeft;
        }
    }

    public void SetCoachList()
    {
        var userList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, false, true);
        // Passing true pre-selects the current player's row.
        ShowList(userList, true);
    }

    public void SetUserData(List<long> playerIdList)
    {
        var usersList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true);
        var selectedUsersList = new List<BasePlayer>();

        foreach (var p in usersList)
        {
            // The result keeps the order of the profile list, not of playerIdList, and ids with no
            // matching profile are dropped.
            if (playerIdList.Contains(p.playerId))
            {
                selectedUsersList.Add(p);
            }
        }

        ShowList(selectedUsersList, false);
    }

    public void ShowList(List<BasePlayer> userList, bool selectMe)
    {
        // For example, 5 users and 3 views fill 3 rows, clone 2 more and hide none, while 2 users
        // and 3 views fill 2 rows and hide the third.
        int actualDataCount = userList.Count, existingViewCount = playersList.Count;

        int totalCount = actualDataCount < existingViewCount ? actualDataCount : existingViewCount;

        for (int i = 0; i < totalCount; i++)
        {
            // This is computed even when selectMe is false, so the current player's row still
            // moves to the front without being selected.
            bool selectNow = userList[i].playerId == PlayerInfo.Instance.playerId;

            playersList[i].gameObject.SetActive(true);
            playersList[i].SetData(userList[i], selectNow && selectMe);
            if (selectNow)
            {
                // This reorders only the transform hierarchy, so on-screen order can differ from
                // the order in playersList.
                playersList[i].transform.SetAsFirstSibling();
            }
        }

        for (int i = existingViewCount; i < actualDataCount; i++)
        {
            bool selectNow = userList[i].playerId == PlayerInfo.Instance.playerId;

            // Cloning needs at least one view in playersList. The clone copies the first view's
            // active state, which the first loop has just set to active.
            var newPlayerView = GameObject.Instantiate<CoachingSelectingUserView>(playersList[0]);
            newPlayerView.transform.SetParent(playersList[0].transform.parent, false);

            newPlayerView.SetData(userList[i], selectNow && selectMe);
            if (selectNow)
            {
                newPlayerView.transform.SetAsFirstSibling();
            }

            playersList.Add(newPlayerView);
        }

        // Surplus views are only hidden and kept for later calls, which is why the other methods
        // check activeSelf.
        for (int i = actualDataCount; i < existingViewCount; i++)
        {
            playersList[i].gameObject.SetActive(false);
        }
    }

    public void SetGroupData(ChatGroup chatGroup, CoachingSelectingUserView.UserSelectCallback playerSelectionChangeCallback)
    {
        // These are stored before the coach-only check, so they change even when the panel is then
        // hidden.
        this.chatGroup = chatGroup;
        this.playerSelectionChangeCallback = playerSelectionChangeCallback;

        var actualDataList = new List<PlayerChat>();

        foreach (var player in this.chatGroup.membersList)
        {
            if (!player.isCoach)
            {
                actualDataList.Add(player);
            }
        }

        // A group with only coaches hides the panel and returns before any rows, header or mark
        // are updated.
        if (actualDataList.Count <= 0)    //Coach Group
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        int actualDataCount = actualDataList.Count, existingViewCount = playersList.Count;

        int totalCount = actualDataCount < existingViewCount ? actualDataCount : existingViewCount;

        for (int i = 0; i < totalCount; i++)
        {
            playersList[i].gameObject.SetActive(true);
            // Only the current player's row starts selected. Unlike ShowList, that row is not
            // moved to the front.
            playersList[i].SetData(actualDataList[i], actualDataList[i].playerId == PlayerInfo.Instance.playerId, this.playerSelectionChangeCallback);
        }

        for (int i = existingViewCount; i < actualDataCount; i++)
        {
            var newPlayerView = Instantiate(playersList[0]);
            newPlayerView.transform.SetParent(playersList[0].transform.parent, false);

            newPlayerView.SetData(actualDataList[i], actualDataList[i].playerId == PlayerInfo.Instance.playerId, this.playerSelectionChangeCallback);

            playersList.Add(newPlayerView);
        }

        for (int i = actualDataCount; i < existingViewCount; i++)
        {
            playersList[i].gameObject.SetActive(false);
        }

        // For example, group "A" with 3 non-coach members shows "A (3 Members)".
        headerText.text = this.chatGroup.groupName + " (" + actualDataList.Count + " Members)";
        // The resize is deferred briefly rather than done at once, so the grid's preferredHeight
        // is read after this frame's row changes.
        Scene0Controller.Instance.CallAfterDelay(0.01f, () =>
        {
            panelSize.sizeDelta = 
                new Vector2(panelSize.sizeDelta.x, 75f + gridLayout.preferredHeight);
        });
        // This runs after the rows are filled, so the mark matches the pre-selection.
        HandleCheckbox();
    }

    public void SelectUsers(List<long> selectedUserList)
    {
        foreach (var user in playersList)
        {
            if (user.gameObject.activeSelf)
            {
                // Active rows whose ID is not in the list are deselected. Hidden rows are left as
                // they are.
                user.SelectView(selectedUserList.Contains(user.ID));
            }
        }

        HandleCheckbox();
    }

    /// <summary>
    /// The mark is not refreshed here, so HandleCheckbox must be called afterwards to update it.
    /// </summary>
    public void OnPlayerSelectionChange(long playerId, bool isSelect)
    {
        foreach (var user in playersList)
        {
            if (user.gameObject.activeSelf && playerId == user.ID)
            {
                user.SelectView(isSelect);
            }
        }
    }

    /// <summary>
    /// A mix of selected and unselected active rows shows the half mark, all selected shows the
    /// full mark, and no active rows or none selected shows neither.
    /// </summary>
    public void HandleCheckbox()
    {
        bool isAnySelected = false;
        bool isAnyDeselected = false;

        foreach (var user in playersList)
        {
            if (user.gameObject.activeSelf)
            {
                if (user.IsSelected)
                {
                    isAnySelected = true;
                }
                else
                {
                    isAnyDeselected = true;
                }
            }

            if (isAnySelected && isAnyDeselected)
            {
                break;
            }
        }

        if (halfSelectionMark != null)
        {
            halfSelectionMark.SetActive(false);
            selectAllRightMark.SetActive(false);
            if (isAnySelected && isAnyDeselected)
            {
                halfSelectionMark.SetActive(true);
            }
            else if (isAnySelected)
            {
                selectAllRightMark.SetActive(true);
            }
        }
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // If the full mark is showing, the click deselects everyone. From the half mark or no
        // mark, it selects everyone.
        bool isSelect = !selectAllRightMark.activeSelf;
        // The array is sized for all views, then trimmed to the number of active ones.
        long[] playerIdArr = new long[playersList.Count];
        int counter = 0;
        foreach (var user in playersList)
        {
            if (user.gameObject.activeSelf)
            {
                playerIdArr[counter++] = user.ID;
            }
        }
        System.Array.Resize(ref playerIdArr, counter);
        // The marks are then set directly instead of through HandleCheckbox.
        playerSelectionChangeCallback?.Invoke(isSelect, playerIdArr);
        halfSelectionMark.SetActive(false);
        selectAllRightMark.SetActive(isSelect);
    }

    public List<long> GetSelectedIDs(List<long> selectedIDList)
    {
        foreach (var user in playersList)
        {
            if (user.gameObject.activeSelf && user.IsSelected)
            {
                var id = user.ID;
                // Ids of zero or less and ids already present are skipped. The same list is
                // changed and returned, so several groups can add to one list.
                if (id > 0 && !selectedIDList.Contains(id))
                {
                    selectedIDList.Add(user.ID);
                }
            }
        }

        return selectedIDList;
    }
}
