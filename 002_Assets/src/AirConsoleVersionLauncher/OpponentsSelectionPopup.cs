/*
 * Popup offering two screens: choosing the player's own team, or choosing opponents through an
 * OpponentsSelectionPanel. Awake creates both panels once; SetData hides both and shows the one
 * matching the given OpponentType, wiring its callback. The callbacks store the pick in
 * selectedID, singlePlayerOpponent and isSingleOpponent, which callers read through read-only
 * properties, and close the popup unless the pick came from the panel being shown.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsSelectionPopup : BasePopup, AcademyGlobalSwitch.SwitchChanged
{
    public enum OpponentType { MyTeam, OpponentTeam }

    [SerializeField]
    Transform panelHolder;
    [SerializeField]
    Toggle randomButton;
    [SerializeField]
    Transform switchHolder;

    private TeamSelectionPanel myTeamSelectionPanel;
    private OpponentsSelectionPanel opponentsSelectionPanel;
    private bool isSingleOpponent;
    private BasePlayer singlePlayerOpponent;
    private long selectedID;



    /// <summary>
    /// The panels are created and the opponents panel is initiated only here, so each later SetData
    /// call reuses them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        myTeamSelectionPanel = PrefabHandler.Instance.getNewPrefab<TeamSelectionPanel>(panelHolder);
        opponentsSelectionPanel = PrefabHandler.Instance.getNewPrefab<OpponentsSelectionPanel>(panelHolder);
        opponentsSelectionPanel.Initiate();
    }

    public void SetData(OpponentType opponentType, long selectedID, bool isSingleOpponent)
    {
        clearAll();
        this.selectedID = selectedID;
        this.isSingleOpponent = isSingleOpponent;

        switch(opponentType)
        {
            case OpponentType.MyTeam:
                {
                    // A one-member group holding only the local player, with group id 0 and the
                    // single-user flag set, is built here and handed to the team panel with the
                    // list type.
                    PlayerChat player = new PlayerChat();
                    player.fbId = PlayerInfo.Instance.fbID;
                    player.name = PlayerInfo.Instance.firstName;
                    player.playerId = PlayerInfo.Instance.playerId;
                    player.profilePicType = PlayerInfo.Instance.profileImageType;
                    List<PlayerChat> playerList = new List<PlayerChat>();
                    playerList.Add(player);
                    ChatGroup chatGroup = new ChatGroup();
                    chatGroup.groupId = 0;
                    chatGroup.groupName = "Fight Individually";
                    chatGroup.isSingleUser = true;
                    chatGroup.membersList = playerList;
                    myTeamSelectionPanel.SetData(TeamSelectionPanel.PanelListType.OnlyAcademyGroups, onMyTeamSelection, selectedID, chatGroup, "Coming Soon");
                    showMyTeamScreen();
                }    
                break;
            case OpponentType.OpponentTeam:
                {
                    opponentsSelectionPanel.SetData(onOpponentSelection, this.selectedID);
                    showTeamOpponentScreen();
                }
                break;
        }
    }

    public void OnAllInstitutionResponse(AllInstitutionResponse allInstitution)
    {
        opponentsSelectionPanel.OnAllInstutionResponse(allInstitution);
    }

    /// <summary>
    /// Called after selection of an opponent: selectedGroup is the player when isSinglePlayerGroup is set,
    /// otherwise it is the chat group
    /// </summary>
    /// <param name="selectedGroup">Selected player or chat group.</param>
    /// <param name="isFromShowingView">If set to <c>true</c> is from showing view.</param>
    private void onOpponentSelection(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent)
    {
        // A group pick sets selectedID and clears the single player; a single-player pick sets the
        // player and resets selectedID to 0, e.g. choosing a friend leaves SelectedID at 0 and
        // SelectedSinglePlayerOpponent set.
        if (!isSinglePlayerGroup)
        {
            selectedID = ((ChatGroup)selectedGroup).groupId;
            singlePlayerOpponent = null;
        }
        else 
        {
            singlePlayerOpponent = (BasePlayer)selectedGroup;
            selectedID = 0;
        }

        this.isSingleOpponent = isSingleOpponent;

        // Picks reported while the panel is only being shown update the state but keep the popup
        // open; real picks close it.
        if (!isFromShowingView)
        {
            hidePopup();
        }
    }

    public BasePlayer SelectedSinglePlayerOpponent
    {
        get { return singlePlayerOpponent; }
    }

    public bool IsSingleOpponent
    {
        get { return isSingleOpponent; }
    }

    public long SelectedID
    {
        get { return selectedID; }
    }

    private void onMyTeamSelection(object selectedGroup, bool isFromShowingView, bool isSinglePlayerGroup, bool isSingleOpponent)
    {
        // Only selectedID changes here, so singlePlayerOpponent and isSingleOpponent keep their
        // earlier values.
        selectedID = ((ChatGroup)selectedGroup).groupId;
        if (!isFromShowingView)
        {
            hidePopup();
        }
    }

    private void showMyTeamScreen()
    {
        HeaderText = "Choose My Team";
        myTeamSelectionPanel.gameObject.SetActive(true);
        myTeamSelectionPanel.ShowingView();
    }

    private void showTeamOpponentScreen()
    {
        HeaderText = "Choose Opponents";
        opponentsSelectionPanel.gameObject.SetActive(true);        
        opponentsSelectionPanel.ShowingView();
    }

    private void clearAll()
    {
        // Both panels are hidden so the show method called after SetData leaves exactly one
        // visible.
        myTeamSelectionPanel.gameObject.SetActive(false);
        opponentsSelectionPanel.gameObject.SetActive(false);
    }

    public void AcademySelected()
    {
        
    }

    public void BothSelected()
    {
    
    }

    public void GlobalSelected()
    {

    }
}
