/*
 * Shows a ranked leaderboard: a caller hands in a player list through SetLeaderboardResponse or
 * SetSeasonEndResponse, and every later change of group, season or format re-runs
 * rearrangeLeaderboard on that same stored list. rearrangeLeaderboard clears the rows, sorts the
 * list in place by the chosen rating, then keeps only members of the selected chat group and gives
 * them consecutive ranks. Ranks 1 to 3 fill the top rows and later ranks fill a growing pool of
 * other rows, while the local player's entry goes to its own dedicated row. Awake must run before
 * either setter, because the sort and labels use the group and format list it loads.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// This class is responsible for the leaderboard popup.
/// It ranks the players of the selected group by their rating for the selected season and game format.
/// </summary>
public class LeaderboardPopup : BasePopup {

    [SerializeField]
    Button groupButton;
    [SerializeField]
    Button durationButton;
    [SerializeField]
    Button formatButton;

    [SerializeField]
    CountDownTimer seasonEndsText;

    [SerializeField]
    RankRow rank123;
    [SerializeField]
    RankRow myRank123;

    [SerializeField]
    RankRow otherRanks;
    [SerializeField]
    RankRow myOtherRank;

    /// <summary>
    /// Holds the three top-rank rows: the serialized rank123 plus two clones made in Awake; hideAll
    /// and addTopPlayerView index it up to TOP_RANK_COUNT, so it must hold at least three.
    /// </summary>
    List<RankRow> topRankList = new List<RankRow>();
    /// <summary>
    /// Starts with the serialized otherRanks row and only grows; rows are reused after ClearData
    /// rather than destroyed, and a clone is added only when no inactive row is left.
    /// </summary>
    List<RankRow> otherRankList = new List<RankRow>();
    List<RankRow> sortedPlayerList = new List<RankRow>();

    const int TOP_RANK_COUNT = 3;

    /// <summary>
    /// Set by the two response setters and sorted in place on each rearrange, so the response's own
    /// list order is changed.
    /// </summary>
    List<LobbyPlayer> playerList;

    ChatGroup selectedChatGroup;
    /// <summary>
    /// Index into both aBFeatures.gameFormatList and each player's rating lists; starts at the
    /// first format.
    /// </summary>
    int currentFormat;
    /// <summary>
    /// Chooses between currentSeasonRatingList and allTimeRatingList when sorting, and whether the
    /// countdown shows.
    /// </summary>
    bool isCurrentSeason = true;
    ABFeatures aBFeatures;

    // Awake is called when the script caller is initialized.
    protected override void Awake() {
        base.Awake();
        // Initialize all rows.
        topRankList.Add(rank123);
        otherRankList.Add(otherRanks);
        // Two clones plus rank123 give exactly TOP_RANK_COUNT top rows; SetParent with false keeps
        // the clone's local layout under the same parent.
        for (int i = 0; i < 2; i++) {
            RankRow newTopRow = Instantiate(rank123);
            newTopRow.transform.SetParent(rank123.transform.parent, false);
            // The clone copies whatever rank123 shows, so it is cleared to start as a free slot,
            // since addTopPlayerView treats inactive rows as free.
            newTopRow.ClearData();
            topRankList.Add(newTopRow);
        }
        aBFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        selectedChatGroup = SQLConnection.Instance.GetDefaultChatGroup();
        currentFormat = 0;
        seasonEndsText.Prefix = "Ends in ";
        
    }
    private void setSeasonEndsText() {
        if (isCurrentSeason) {
            seasonEndsText.gameObject.SetActive(true);
            // The countdown is seeded from the remaining season time in milliseconds held by
            // GlobalData.
            seasonEndsText.CountdownTimeInMilli = GlobalData.Instance.SeasonLeftTime;
            seasonEndsText.StartCountdown();
        }
        else {
            // The timer is stopped before the label is hidden, so a past-season or all-time view
            // shows no countdown.
            seasonEndsText.KillTimer(false);
            seasonEndsText.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Re-enables the duration button because SetSeasonEndResponse disables it, and sets the
    /// countdown before ranking.
    /// </summary>
    public void SetLeaderboardResponse(LeaderboardResponse leaderboardResponse) {
        playerList = leaderboardResponse.playerList;
        HeaderText = "Leaderboard";
        durationButton.enabled = true;
        durationButton.interactable = true;
        setSeasonEndsText();
        rearrangeLeaderboard();
    }

    public void SetSeasonEndResponse(SeasonEndResponse seasonEndResponse) {
        playerList = seasonEndResponse.playerList;
        // Ranking runs first because rearrangeLeaderboard writes "Current Season" or "All Time"
        // onto the duration label; the lines after it then overwrite that with "Previous Season".
        rearrangeLeaderboard();
        HeaderText = "Season Details";
        durationButton.enabled = false;
        durationButton.interactable = false;
        durationButton.GetComponentInChildren<Text>().text = "Previous Season";
        seasonEndsText.KillTimer(false);
        seasonEndsText.gameObject.SetActive(false);
    }
    public void OnGroupButtonClick() {
        AudioObject.Instance.PlayButtonClick();
        // Only groups with more than one user in the current institution are offered.
        List<ChatGroup> chatGroups = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);
        List<string> itemList = new List<string>();
        int count = chatGroups.Count;
        for (int i = 0; i < count; i++) {
            itemList.Add(chatGroups[i].groupName);
        }

        RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        rangeSelectionPopup.SetData("My Groups", groupButton.GetComponentInChildren<Text>().text, itemList, (selectedItem, selectedIndex) => {
            // selectedIndex picks from chatGroups, so the item list must keep the same order as
            // chatGroups.
            selectedChatGroup = chatGroups[selectedIndex];
            rearrangeLeaderboard();
        });
        rangeSelectionPopup.showPopup();
    }

    public void OnDurationButtonClick() {
        AudioObject.Instance.PlayButtonClick();

        RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        rangeSelectionPopup.SetData("Game Season", durationButton.GetComponentInChildren<Text>().text, NameConstants.STATISTICS_DURATION_LIST, (selectedItem, selectedIndex) => {
            
            // Only an actual change of season re-sorts; any item other than "Current Season" is
            // treated as all-time.
            if (isCurrentSeason != selectedItem.Equals("Current Season")) {
                isCurrentSeason = selectedItem.Equals("Current Season");
                setSeasonEndsText();
                rearrangeLeaderboard();
            }
        });
        rangeSelectionPopup.showPopup();
    }

    public void OnFormatButtonClick() {
        AudioObject.Instance.PlayButtonClick();

        RangeSelectionPopup rangeSelectionPopup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2, true);
        rangeSelectionPopup.SetData("Game Type", aBFeatures.gameFormatList[currentFormat], aBFeatures.gameFormatList, (selectedItem, selectedIndex) => {
            // Picking the format already shown skips the re-sort.
            if (currentFormat != selectedIndex) {
                currentFormat = selectedIndex;
                rearrangeLeaderboard();
            }
        });
        rangeSelectionPopup.showPopup();
    }

    private void rearrangeLeaderboard() {
        // Hide any showing elements.
        hideAll();

        // Sort player list based on score.
        playerList.Sort(sortPlayerList);

        // The three button labels are refreshed here so they match the group, season and format
        // the sort just used.
        groupButton.GetComponentInChildren<Text>().text = selectedChatGroup.groupName;
        durationButton.GetComponentInChildren<Text>().text = isCurrentSeason ? "Current Season" : "All Time";
        formatButton.GetComponentInChildren<Text>().text = aBFeatures.gameFormatList[currentFormat];

        // rank counts only players found in the selected group, so ranks are positions within the
        // group: with sorted A 1800, B 1700, C 1600 and a group of A and C, A gets rank 1 and C
        // rank 2.
        int rank = 0;
        int playerCount = playerList.Count;
        int groupMemberCount = selectedChatGroup.membersList.Count;
        for (int j = 0; j < playerCount; j++) {
            for (int i = 0; i < groupMemberCount; i++) {
                if (playerList[j].playerId == selectedChatGroup.membersList[i].playerId) {
                    rank++;
                    if (rank <= TOP_RANK_COUNT) {
                        addTopPlayerView(playerList[j], rank);
                    } else {
                        addOtherPlayerView(playerList[j], rank);
                    }
                    // Stops at the first matching member, so a player listed twice in the group
                    // still gets one rank.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The local player goes to myRank123; anyone else takes the first inactive top row, and at
    /// most three ranks reach here.
    /// </summary>
    private void addTopPlayerView(LobbyPlayer player,int rank) {
        if(player.playerId == CommonLib.PlayerInfo.Instance.playerId) {
            myRank123.SetData(player, currentFormat, isCurrentSeason, rank);
        } else {
            for (int i = 0; i < TOP_RANK_COUNT; i++) {
                if (!topRankList[i].gameObject.activeSelf) {
                    topRankList[i].SetData(player, currentFormat, isCurrentSeason, rank);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Like addTopPlayerView, but when every pooled row is in use a new row is cloned from
    /// otherRanks and kept for later rearranges.
    /// </summary>
    private void addOtherPlayerView(LobbyPlayer player, int rank) {
        if (player.playerId == CommonLib.PlayerInfo.Instance.playerId) {
            myOtherRank.SetData(player, currentFormat, isCurrentSeason, rank);
        } else {
            int otherRankListCount = otherRankList.Count;
            for (int i = 0; i < otherRankListCount; i++) {
                if (!otherRankList[i].gameObject.activeSelf) {
                    otherRankList[i].SetData(player, currentFormat, isCurrentSeason, rank);
                    return;
                }
            }

            // If no empty row is found then we need to instansiate a row.
            RankRow newTopRow = Instantiate(otherRanks);
            newTopRow.transform.SetParent(otherRanks.transform.parent, false);
            newTopRow.ClearData();
            otherRankList.Add(newTopRow);
            newTopRow.SetData(player, currentFormat, isCurrentSeason, rank);
        }
    }

    /*
     * This method is to sort player list. It is used by sort function.
     */
    private int sortPlayerList(LobbyPlayer player1, LobbyPlayer player2) {
        // player2 is compared to player1, so the order is descending: ratings 1500 and 1600 sort
        // as 1600 then 1500; List.Sort is unstable, so equal ratings may come in any order.
        if (isCurrentSeason) {
            return player2.currentSeasonRatingList[currentFormat].CompareTo(player1.currentSeasonRatingList[currentFormat]);
        } else {
            return player2.allTimeRatingList[currentFormat].CompareTo(player1.allTimeRatingList[currentFormat]);
        }
    }

    /// <summary>
    /// Clears every row, including the local player's two dedicated rows, before a new ranking
    /// fills them again.
    /// </summary>
    private void hideAll() {
        for (int i = 0; i < TOP_RANK_COUNT; i++) {
            topRankList[i].ClearData();
        }

        int otherRankListCount = otherRankList.Count;
        for (int i = 0; i < otherRankListCount; i++) {
            otherRankList[i].ClearData();
        }

        myRank123.ClearData();
        myOtherRank.ClearData();

        sortedPlayerList.Clear();
    }

    public override void hidePopup() {
        base.hidePopup();
        // The close is logged after the base class has hidden the popup.
        TrackingUtility.Instance.LogEvent("ClosedLeaderBoard", "LobbyMenuView");
    }
}
