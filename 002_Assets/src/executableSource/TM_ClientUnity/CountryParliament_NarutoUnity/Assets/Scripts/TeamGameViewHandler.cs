/*
 * Extends the base game table for team play. CreatePlayers adds one strip per team, and
 * OnPlayerList fills the strips according to my color. The team chat singleton receives chats,
 * votes, recorded moves and disconnects after the base handler has handled them. Moves made on the
 * board are recorded instead of played, and SendMoveSuggestion sends them for the team to vote on.
 * Leaving first asks whether to go to the lobby or end the game.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;

/// <summary>
/// Game table of a team game (more than one player in my team): the teams' views and the team chat,
/// where the team members suggest moves and vote on them.
/// </summary>
public class TeamGameViewHandler : BaseGameViewHandler
{
	//VIEWS
	private TeamPlayersView myTeam, opponentsTeam;

    #region Override Methods
    public override void CreatePlayers()
    {
        base.CreatePlayers();
        // The team strips are created only once; later calls run only the base creation.
        if (myTeam == null)
        {
            myTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
            myTeam.TeamName = GameTableController.Instance.IsSpectator ? "Team" : "My Team";

            opponentsTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
            opponentsTeam.TeamName = GameTableController.Instance.IsSpectator ? "Team" : "Opponents";
            // Positioned here because PositionPlayers skips the strips while myTeam is null.
            PositionPlayers();
        }
    }

    public override void PositionPlayers()
    {
        base.PositionPlayers();
        if (myTeam != null)
        {
            float myStrip = GlobalData.Instance.IsLandscape ? -413 : -280;
            float opponentStrip = GlobalData.Instance.IsLandscape ? 588 : 485;
            if (!Board.Instance.AmIAtTheBottom)
            {
                myStrip = GlobalData.Instance.IsLandscape ? 588 : 485;
                opponentStrip = GlobalData.Instance.IsLandscape ? -413 : -280;
            }
            ViewUtils.SetYPos(myTeam.transform, myStrip);
            ViewUtils.SetYPos(opponentsTeam.transform, opponentStrip);
        }
    }

    public override void CreateOtherPeripherals()
    {
        base.CreateOtherPeripherals();
        // the game menu's bar, which the team chat's arrow slides open and a recorded move closes
        if (GameBottomBar.Instance == null)
            PrefabHandler.Instance.getNewPrefab<GameBottomBar>(layer1.transform);
        if (TeamGameChat.Instance == null)
        {
            PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform);
        }
        // A finished game opens the chat in its analysis view instead of the suggestion and vote
        // view.
        if (GameTableController.Instance.IsGameComplete)
        {
            TeamGameChat.Instance.ShowAnalyzeView();
        }
        else
        {
            TeamGameChat.Instance.SetTeamGameView();
        }
    }

    public override void OnPlayerList(PlayerList playerList)
    {
        if (myTeam != null)
        {
            // The white or black team list goes to my strip according to the color in the stored
            // BoardSetup; the other list goes to the opponents.
            if (GlobalData.Instance.GetStoredSocketMessage<BoardSetup>().isMyColorWhite)
            {
                myTeam.SetTeamPlayers(playerList.whiteTeamPlayers);
                opponentsTeam.SetTeamPlayers(playerList.blackTeamPlayers);
            }
            else
            {
                myTeam.SetTeamPlayers(playerList.blackTeamPlayers);
                opponentsTeam.SetTeamPlayers(playerList.whiteTeamPlayers);
            }
        }
        if (TeamGameChat.Instance != null)
        {
            // The chat is told about the new teams before the base handler processes the list.
            TeamGameChat.Instance.TeamPlayersUpdated();
        }
        base.OnPlayerList(playerList);
    }

    public override void UpdateAllPlayersVolume(float volume)
    {
        base.UpdateAllPlayersVolume(volume);
        if (myTeam != null)
            myTeam.UpdateAllPlayersVolume(volume);
        if (opponentsTeam != null)
            opponentsTeam.UpdateAllPlayersVolume(volume);
    }

    public override void OnGameChat(GameChat gameChat)
    {
        base.OnGameChat(gameChat);
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.ReceivedGameChat(gameChat);
        }
    }

    public override void UpdateGameChatNotification()
    {
        base.UpdateGameChatNotification();
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.UpdateGameChatNotification();
        }
    }

    public override void OnChatVoteResponse(ChatVoteResponse voteResponse)
    {
        base.OnChatVoteResponse(voteResponse);
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.ReceivedChatVoteResponse(voteResponse);
        }
    }

    /// <summary>
    /// Unlike most overrides here, this one does not call the base handler, so recorded moves go
    /// only to the team chat.
    /// </summary>
    public override void RecordMove(List<string[]> recordList)
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.RecordMove(recordList);
        }
    }

    public override void AutoStopMovePlay()
    {
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.AutoStopMovePlay();
        }
    }

    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        Messages.SendMoveSuggestion moveSuggestion = new Messages.SendMoveSuggestion();
        moveSuggestion.boardId = GameTableController.Instance.BoardID;
        moveSuggestion.teamId = GameTableController.Instance.MyTeamID;
        // Each suggestion is sent for the current board and my team, and always as open to votes.
        moveSuggestion.canVote = true;
        moveSuggestion.replyChatId = replyChatId;
        moveSuggestion.moveNames = moveNames;
        moveSuggestion.moveNotations = moveNotations;
        moveSuggestion.startingMoveNumber = startingMoveNumber;
        moveSuggestion.isWhiteMove = isWhiteMove;
        MessageHandler.Instance.SendMessage(moveSuggestion, true);
    }

    // the team's move is suggested and voted on: a move on the board is recorded for a suggestion, not played
    protected override void enableRecordingAfterMove()
    {
        Board.Instance.IsRecording = true;
    }

    public override void OnSocketDisconnect()
    {
        base.OnSocketDisconnect();
        if (TeamGameChat.Instance != null)
        {
            TeamGameChat.Instance.OnSocketDisconnect();
        }
    }
    #endregion

    protected override void ConfirmBeforeLogout()
    {
        base.ConfirmBeforeLogout();
        // a team member cannot leave the running game alone: opt out or suggest the team to resign
        ToLobbyConfirmationPopup toLobbyConfirmation = PrefabHandler.Instance.getSingleTonPrefabs<ToLobbyConfirmationPopup>(PopupLayer.Instance.Layer2);
        // The first callback closes the popup and requests the lobby; the second closes it and
        // ends the game through the controller with false.
        toLobbyConfirmation.SetCallback(() =>
        {
            toLobbyConfirmation.hidePopup();
            sendLobbyRequest();
        }, () =>
        {
            toLobbyConfirmation.hidePopup();
            GameTableController.Instance.OnGameEndClick(false);
        });
        toLobbyConfirmation.showPopup();
    }
}
