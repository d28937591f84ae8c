using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BaseGameEndPopup.cs
/// This class is the base of all game end popup.
/// 1. It initializes the player profile list, 
/// 2. It adds callback on back button, create war.
/// 3. It show the win/lose/draw type in the center.
/// 4. Show player name, rating and rating difference.
/// </summary>
public class BaseGameEndPopup : BasePopup {

    [SerializeField]
    protected List<BasePlayerView> winnerProfileList;
    [SerializeField]
    protected Text winTypeText;

    [SerializeField]
    GameObject createWarLayer, noCreateWarLayer;

    protected override void Awake(){
        base.Awake();

        if (BaseController.Instance is GameTableController) {
            bool showLayer =
            !GameTableController.Instance.IsTournament &&
                !GameTableController.Instance.IsSpectator;

            createWarLayer.SetActive(showLayer);
            noCreateWarLayer.SetActive(!showLayer);
        }
    }

    /**
     * On click back button follow.
     */
    public void OnBackButtonClick() {
        hidePopup();
    }

    /**
     * On click createWar follow.
     */
    public void OnCreateWarClick() {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("OpenCreateWar", true);
        Scene0Controller.SwitchScene(3, data);
    }

    /*
     * Go to Lobby when click on To Lobby button.
     */
    public void OnToLobbyClick(){
        LobbyResponse lobbyResponseMessage = new Messages.LobbyResponse();
        lobbyResponseMessage.success = true;
        GameTableController.Instance.OnLobbyResponse(lobbyResponseMessage);
    }

    /*
     * Hide popup and nullify open opint.
     * We don't want expand animation.
     */
    public override void hidePopup() {
        // Remove animation.
        base.OpenClosePoint = null;
        base.hidePopup();
    }

    /*
     * Set data in game end view.
     * @params
     * gameEndMessage, message contains full game info.
     */
    public void SetData(Messages.GameEnd gameEndMessage) {
        bool didIwin = gameEndMessage.winnerId == GameTableController.Instance.MyTeamID;
        setPlayerData(gameEndMessage, didIwin);
        setWinTypeText(gameEndMessage, didIwin);
    }

    /*
     * This method init the 2 team member view with their rating and rating diff.
     */
    protected virtual void setPlayerData(Messages.GameEnd gameEndMessage, bool didIWin) {
        Messages.PlayerList playerListMessage = GlobalData.Instance.GetStoredSocketMessage<Messages.PlayerList>();
        List<PlayerGame> playerList = null;

        if(GameTableController.Instance.MyTeamID == playerListMessage.whiteTeamId){
            playerList = playerListMessage.whiteTeamPlayers;
        } else{
            playerList = playerListMessage.blackTeamPlayers;
        }

        int ratingDiff = didIWin ? gameEndMessage.winnerTeamRating : gameEndMessage.loserTeamRating;
        int count = playerList.Count;
        int playerViewCount = winnerProfileList.Count;
        for(int i = 0 ; i < playerViewCount ; i++) {
            if (i < count) {
                int oldRating = playerList[i].rating;
                int newRating = oldRating + ratingDiff;
                string loseUnderline = ratingDiff < 0 ? "-" : "+";
                string ratingDiffText = "(" + oldRating + " " + loseUnderline + " " + Mathf.Abs(ratingDiff) + ")";
                playerList[i].rating = newRating;

                winnerProfileList[i].SetPlayerData(playerList[i], ratingDiffText);
                winnerProfileList[i].gameObject.SetActive(true);
            } else{
                winnerProfileList[i].gameObject.SetActive(false);
            }
        }
    }

    /*
     *  Set win type text.
     * @params - 
     * gameEndMessage -> Message with win state and win type.
     * didIWin -> If I have win and show win.
     */
    protected void setWinTypeText(Messages.GameEnd gameEndMessage, bool didIWin) {
        string type = "Draw";
        if (gameEndMessage.winState == 1) {
            type = "";
            // For White and Black as spectator show white/black win.
            if (GameTableController.Instance.IsSpectator) {
                type = (Board.Instance.AmIWhite ? "White" : "Black") + " ";
            }
            type += didIWin ? "Won" : "Lost";
        }

        switch ((MessageDataConstants.WinType) gameEndMessage.winType) {
            case MessageDataConstants.WinType.Timeout:
                type += " by Time";
                break;
            case MessageDataConstants.WinType.Agreed:
                type += " by Agreement";
                break;
            case MessageDataConstants.WinType.Resign:
                type += " by Resignation";
                break;
            case MessageDataConstants.WinType.Checkmate:
                type += " by Checkmate";
                break;
            case MessageDataConstants.WinType.Stalemate:
                type += " by Stalemate";
                break;
            case MessageDataConstants.WinType.InsufficientPiece:
                type += " by Insufficient Pieces";
                break;
            case MessageDataConstants.WinType.ThreefoldRepetition:
                type += " by Threefold Repetition";
                break;
            case MessageDataConstants.WinType.FiftyMoveRule:
                type += " by 50 Move Rule";
                break;
        }

        winTypeText.text = type;
    }

}
