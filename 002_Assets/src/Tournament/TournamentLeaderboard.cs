/*
 * Shows one category's tournament ranking. It reuses and grows a pool of row views and keeps the
 * local player's entry in its own dedicated row. SetLeaderboardResponse stores the data.
 * RefreshView and FilterUsers then rebuild the rows from the chosen category, hide names that do
 * not match, and scroll to the player's row. OnSearchInput only shows or hides rows that are
 * already filled.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentLeaderboard : MonoBehaviour
{
    [SerializeField]
    private RankRow otherRanks;
    [SerializeField]
    private RankRow myOtherRank;
    [SerializeField]
    private GameObject noUsersMessage;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform contentPanel;

    /// <summary>
    /// Seeded in Awake with the scene's template row; FilterUsers fills rows by index and appends
    /// clones when the pool runs short.
    /// </summary>
    private List<RankRow> otherRankList = new List<RankRow>();
    List<TournamentPlayer> playerList;
    long tournamentID;
    TournamentLeaderboardResponse leaderboardResponse;

    void Awake()
    {
        otherRankList.Add(otherRanks);
        otherRanks.ClearData();
        myOtherRank.ClearData();
    }

    public void SetSizeAndPosition(float topPadding, float bottomPadding, float scaleValue)
    {
        transform.localScale = new Vector3(scaleValue, scaleValue);
        // Dividing by the scale makes the scaled board exactly fill the space between the
        // paddings.
        float height = (GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding)) / scaleValue;
        ViewUtils.SetHeight(transform, height);
        // This reduces to TOP_END - topPadding - height * scaleValue / 2, which puts the scaled
        // board's top edge at the top padding; for example, a scale of 0.5 and a height of 1000
        // centre it 250 below that edge.
        ViewUtils.SetYPos(this.transform, GameConstants.TOP_END - (topPadding + (height * 0.5f)) + (height * (1f - scaleValue) * 0.5f));
    }

    public int SetLeaderboardResponse(TournamentLeaderboardResponse leaderboardResponse, long tournamentID, TournamentCategory selectedCategory, string searchString)
    {
        this.tournamentID = tournamentID;
        this.leaderboardResponse = leaderboardResponse;
        return RefreshView(selectedCategory, searchString);
    }

    /// <summary>
    /// Returns the chosen category's full player count, before any search filtering.
    /// </summary>
    public int RefreshView(TournamentCategory selectedCategory, string searchString)
    {
        int count = leaderboardResponse.categoryList.Count;
        for (int i = 0; i < count; i++)
        {
            if (leaderboardResponse.categoryList[i].categoryID == selectedCategory.categoryID)
            {
                playerList = leaderboardResponse.categoryList[i].playerList;
                break;
            }
        }
        FilterUsers(searchString);
        return playerList == null ? 0 : playerList.Count;
    }

    public void FilterUsers(string searchString)
    {
        hideAll();
        searchString = searchString.ToLower();
        int playerCount = playerList != null ? playerList.Count : 0;
        if (playerCount > 0)
        {
            // j counts only other players, so the local player never uses a pooled row; with that
            // player third of five, pool rows 0 to 3 hold the other four.
            int rankRowCount = otherRankList.Count, j = 0;
            for (int i = 0; i < playerCount; i++)
            {
                RankRow tempRankRow = null;
                TournamentPlayer rank = playerList[i];
                if (rank.playerId == PlayerInfo.Instance.playerId)
                {
                    myOtherRank.SetData(rank, tournamentID);
                    tempRankRow = myOtherRank;
                }
                else
                {
                    if (j < rankRowCount)
                    {
                        tempRankRow = otherRankList[j];
                        otherRankList[j].SetData(rank, tournamentID);
                        j++;
                    }
                    else
                    {
                        RankRow rankRow = Instantiate(otherRanks);
                        rankRow.transform.SetParent(otherRanks.transform.parent, false);
                        rankRow.ClearData();
                        rankRow.SetData(rank, tournamentID);
                        tempRankRow = rankRow;
                        otherRankList.Add(rankRow);
                    }
                }
                if(tempRankRow != null)
                {
                    // Rows are filled first, then hidden when the lower-cased name does not
                    // contain the lower-cased search text.
                    if (!rank.name.ToLower().Contains(searchString))
                    {
                        tempRankRow.gameObject.SetActive(false);
                    }
                }
            }
            SnapToMyPosition();
        }
        else
        {
            noUsersMessage.SetActive(true);
        }
    }

    /// <summary>
    /// Filters on the names already in the rows; an empty search restores every row that holds
    /// data.
    /// </summary>
    public void OnSearchInput(string searchString)
    {
        if (searchString != null && searchString.Length > 0)
        {
            searchString = searchString.ToLower();
            myOtherRank.gameObject.SetActive(myOtherRank.PlayerName.ToLower().Contains(searchString));
            foreach (RankRow rankRow in otherRankList)
            {
                rankRow.gameObject.SetActive(rankRow.PlayerName.ToLower().Contains(searchString));
            }
        }
        else
        {
            myOtherRank.gameObject.SetActive(myOtherRank.HasData);
            foreach (RankRow rankRow in otherRankList)
            {
                rankRow.gameObject.SetActive(rankRow.HasData);
            }
        }
    }

    public void SnapToMyPosition()
    {
        if (myOtherRank.gameObject.activeSelf)
        {
            RectTransform itemRect = (RectTransform)myOtherRank.transform;
            // Forces a layout pass so positions include rows just activated. The content is then
            // offset so the player's row, plus one row height, lands in view.
            Canvas.ForceUpdateCanvases();
            contentPanel.anchoredPosition =
                    (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.transform.position)
                    - (Vector2)scrollRect.transform.InverseTransformPoint(itemRect.transform.position) - new Vector2(0f, itemRect.sizeDelta.y);
        }
    }

    private void hideAll()
    {
        int count = otherRankList.Count;
        for (int i = 0; i < count; i++)
        {
            otherRankList[i].ClearData();
        }

        myOtherRank.ClearData();
        noUsersMessage.SetActive(false);
    }
}
