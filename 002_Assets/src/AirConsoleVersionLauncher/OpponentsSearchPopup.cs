/*
 * Shows the two sides of one pending game while players are gathered for it. SetData resets the
 * view, stores the game's identity, names the teams from local chat groups, activates an icon and
 * a number of player slots per side by game type, picks a watermark by institution, and shows
 * Cancel to the owner or Withdraw to anyone else. GotPlayers later fills those slots with the
 * players who have joined. The two buttons pass the stored game link id to BaseController, so
 * SetData has to run before either is used.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;


public class OpponentsSearchPopup : BasePopup
{
    [SerializeField]
    GameObject academyWaterMark, globeWaterMark;
    [SerializeField]
    GameObject oneVsOneIcon, oneVsTeamIcon, teamVsTeamIcon;
    [SerializeField]
    Text team1Text, team2Text;
    [SerializeField]
    List<SearchPlayerProfile> teamAList, teamBList;
    [SerializeField]
    Button cancelButton;
    [SerializeField]
    Button withdrawButton;

    /// <summary>
    /// Integer value of a MessageDataConstants.GameType; it chooses the slot layout in SetData, the
    /// naming rule in showGroupNames and the argument GotPlayers passes to ClearPlayer.
    /// </summary>
    private int gameType;
    /// <summary>
    /// Identifies the shown game; hidePopup(long) compares against it and both buttons send it on.
    /// </summary>
    private long gameLinkId;
    List<Int64> groupIdList;
    private bool amITheOwner;
    private int subVariation;
    private long duration;

    public void SetData(int gameType, long gameLinkId, List<Int64> groupIdList, int institutionId, bool amITheOwner, int subvariation, long duration)
    {
        // Resetting first means icons, team names and players from an earlier SetData call never
        // carry over, so the switch below only has to turn things on.
        clearAll();
        this.gameType = gameType;
        this.gameLinkId = gameLinkId;
        this.groupIdList = groupIdList;
        this.amITheOwner = amITheOwner;
        this.subVariation = subvariation;
        this.duration = duration;

        // showGroupNames reads groupIdList and gameType, so those fields must be assigned before
        // this call.
        showGroupNames();
        switch((MessageDataConstants.GameType)this.gameType)
        {
            case MessageDataConstants.GameType.OneVsOne:
                {
                    oneVsOneIcon.SetActive(true);
                    // addProfiles shows the first count slots of a list and hides the rest, so one
                    // against one shows a single slot on each side.
                    addProfiles(1, teamAList.Count, teamAList);
                    addProfiles(1, teamBList.Count, teamBList);
                }
                break;
            case MessageDataConstants.GameType.OneVsTeam:
                {
                    oneVsTeamIcon.SetActive(true);
                    Vector2 scale = oneVsTeamIcon.transform.localScale;
                    // Forcing x scale positive points the shared icon one way for one against
                    // team; TeamVsOne below forces it negative to mirror it, e.g. a scale of -1
                    // becomes 1 here and stays -1 there.
                    scale.x = scale.x > 0 ? scale.x : -scale.x;
                    oneVsTeamIcon.transform.localScale = scale;
                    addProfiles(1, teamAList.Count, teamAList);
                    // One slot on side A and four on side B; if a list holds fewer than four
                    // entries, all of them are shown.
                    addProfiles(4, teamBList.Count, teamBList);
                }
                break;
            case MessageDataConstants.GameType.TeamVsTeam:
                {
                    teamVsTeamIcon.SetActive(true);
                    addProfiles(4, teamAList.Count, teamAList);
                    addProfiles(4, teamBList.Count, teamBList);
                }
                break;
            case MessageDataConstants.GameType.TeamVsOne:
                {
                    oneVsTeamIcon.SetActive(true);
                    Vector2 localScale = oneVsTeamIcon.transform.localScale;
                    localScale.x = localScale.x < 0 ? localScale.x : -localScale.x;
                    oneVsTeamIcon.transform.localScale = localScale;
                    addProfiles(4, teamAList.Count, teamAList);
                    addProfiles(1, teamBList.Count, teamBList);
                }
                break;
        }
        
        // The academy watermark marks a game of the player's current institution, the globe any
        // other institution id.
        if( institutionId == GlobalData.Instance.CurrentInstitutionID)
        {
            academyWaterMark.SetActive(true);
        }
        else
        {
            globeWaterMark.SetActive(true);
        }

        // Exactly one of the two buttons is active: the owner can cancel, others can withdraw.
        cancelButton.gameObject.SetActive(this.amITheOwner);
        withdrawButton.gameObject.SetActive(!this.amITheOwner);
    }

    private void showGroupNames()
    {
        // With no group ids nothing is named and both team texts stay empty from clearAll.
        if (groupIdList != null && groupIdList.Count > 0)
        {
            ChatGroup user1 = SQLConnection.Instance.GetChatGroup(groupIdList[0]);
            if (gameType == (int)MessageDataConstants.GameType.OneVsOne)
            {
                if (user1.isSingleUser)
                {
                    // For a single-user group the member who is not the local player goes into the
                    // first B slot; the member list needs at least two entries here.
                    for (int i = 0; i < 2; ++i)
                    {
                        if (user1.membersList[i].playerId != PlayerInfo.Instance.playerId)
                        {
                            teamBList[0].SetPlayer(user1.membersList[i], false);
                        }
                    }
                }
                else
                {
                    team2Text.text = user1.groupName;
                }
            }
            else
            {
                // Two groups name both teams in order; a single group names only team 2, leaving
                // team 1 empty.
                if (groupIdList.Count > 1)
                {
                    ChatGroup user2 = SQLConnection.Instance.GetChatGroup(groupIdList[1]);
                    team1Text.text = user1.groupName;
                    team2Text.text = user2.groupName;
                }
                else
                {
                    team2Text.text = user1.groupName;                    
                }
            }
        }
    }

    /// <summary>
    /// Hides this popup if the passed game link is in this popup.
    /// </summary>
    /// <param name="gameLinkId">Game link identifier.</param>
    public void hidePopup(long gameLinkId)
    {
        // Notifications for other games leave this popup open.
        if(gameLinkId == this.gameLinkId)
        {
            hidePopup();
        }
    }   

    public void GotPlayers(List<BasePlayer> teamAPlayers, List<BasePlayer> teamBPlayers)
    {
        // Slots are filled by index: with 2 team B players and 4 slots, slots 0 and 1 get players
        // and 2 and 3 are cleared; players beyond the slot count are dropped.
        int count = teamAPlayers.Count;
        for (int i = 0, count1 = teamAList.Count; i < count1; ++i)
        {
            if (i < count)
            {
                teamAList[i].SetPlayer(teamAPlayers[i], true);
            }
            else
            {
                // ClearPlayer gets false only for one against one and true for every other game
                // type.
                teamAList[i].ClearPlayer(gameType != (int)MessageDataConstants.GameType.OneVsOne);
            }
        }

        count = teamBPlayers.Count;
        for (int i = 0, count1 = teamBList.Count; i < count1; ++i)
        {
            if (i < count)
            {
                teamBList[i].SetPlayer(teamBPlayers[i], true);
            }
            else
            {
                teamBList[i].ClearPlayer(gameType != (int)MessageDataConstants.GameType.OneVsOne);
            }
        }
    }

    public void OnCancelButton()
    {
        AudioObject.Instance.PlayButtonClick();
        string callee = "OpponentsSearchPopup";
        // Sends the stored type, sub-variation and duration along with the id, plus the caller's
        // name as a string.
        BaseController.Instance.OnCancelClick(gameLinkId, subVariation, gameType, duration, callee);
    }

    public void OnWithdrawButton()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnWithdrawClick(gameLinkId);
    }

    private void addProfiles(int count, int totalProfiles, List<SearchPlayerProfile> playerProfileList)
    {
        // Every call passes the list's own count as totalProfiles, e.g. count 4 on five slots
        // shows slots 0 to 3 and hides slot 4.
        for (int i = 0; i<totalProfiles; ++i)
        {
            playerProfileList[i].gameObject.SetActive(i<count);
        }
    }

    private void clearAll()
    {
        // All three type icons are hidden because SetData turns on only the one its game type
        // needs.
        oneVsOneIcon.SetActive(false);
        oneVsTeamIcon.SetActive(false);
        teamVsTeamIcon.SetActive(false);
        team1Text.text = "";
        team2Text.text = "";
        int count1 = teamAList.Count;
        int count2 = teamBList.Count;
        for (int i = 0; i < count1; ++i)
        {
            teamAList[i].ClearPlayer(true);
        }
        for (int i = 0; i < count2; ++i)
        {
            teamBList[i].ClearPlayer(true);
        }
    }
}
