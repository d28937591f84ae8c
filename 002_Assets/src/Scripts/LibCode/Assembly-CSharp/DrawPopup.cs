using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// DrawPopup.cs
/// This class is responsible for draw  game end popup view.
/// 1. It initializes the opponents profile list, and bot case it will hide.
/// 2. It set data in the method call.
/// 3. For winner layout and draw position are different so it change the position in UI.
/// </summary>
public class DrawPopup : BaseGameEndPopup {

    [SerializeField]
    List<BasePlayerView> opponentProfileList;

    [SerializeField]
    Transform myTeamLayer;

    [SerializeField]
    Transform opponentsTeamLayer;

    [SerializeField]
    GameObject drawIcon;

    [SerializeField]
    GameObject winnerText;

    [SerializeField]
    GameObject loserText;

    [SerializeField]
    ComputerViewGame computerView;

    /*
     * This method init the bothteam member view with their rating and rating diff.
     * @Override
     * @params - 
     * gameEndMessage, message contains full game info.
     */
    protected override void setPlayerData(Messages.GameEnd gameEndMessage, bool didIWin) {
        base.setPlayerData(gameEndMessage, didIWin);
        Messages.PlayerList playerListMessage = GlobalData.Instance.GetStoredSocketMessage<Messages.PlayerList>();
        List<PlayerGame> playerList = null;

        if (GameTableController.Instance.MyTeamID != playerListMessage.whiteTeamId) {
            playerList = playerListMessage.whiteTeamPlayers;
        } else {
            playerList = playerListMessage.blackTeamPlayers;
        }

        int ratingDiff = didIWin ? gameEndMessage.loserTeamRating : gameEndMessage.winnerTeamRating;
        int count = playerList.Count;
        int playerViewCount = opponentProfileList.Count;
        if (GameTableController.Instance.ComputerLevel > 0) {
            computerView.ComputerLevel = GameTableController.Instance.ComputerLevel;
            for (int i = 0; i < playerViewCount; i++) {
                opponentProfileList[i].gameObject.SetActive(false);
            }
        } else {
            computerView.gameObject.SetActive(false);
            for (int i = 0; i < playerViewCount; i++) {
                if (i < count) {
                    int oldRating = playerList[i].rating;
                    int newRating = oldRating + ratingDiff;
                    string loseUnderline = ratingDiff < 0 ? "-" : "+";
                    string ratingDiffText = "(" + oldRating + " " + loseUnderline + " " + Mathf.Abs(ratingDiff) + ")";
                    playerList[i].rating = newRating;

                    opponentProfileList[i].SetPlayerData(playerList[i], ratingDiffText);
                    opponentProfileList[i].gameObject.SetActive(true);
                } else {
                    opponentProfileList[i].gameObject.SetActive(false);
                }
            }
        }

        if (GameTableController.Instance.IsSpectator && gameEndMessage.winState != 2) {
            ViewUtils.SetYPos(myTeamLayer, 155);
            ViewUtils.SetYPos(opponentsTeamLayer, -125);
            drawIcon.SetActive(false);
            winnerText.SetActive(true);
            loserText.SetActive(true);
            if (!didIWin) {
                ViewUtils.SetYPos(winnerText.transform, -300);
                ViewUtils.SetYPos(loserText.transform, 300);
            }
        }
    }
}
