/*
 * Shows one end-of-game suggestion from the chat: sender, message, an icon picked by chat type,
 * and a vote toggle with a count of voters against the team size. SetData must run first, since
 * the vote methods all read the stored chat. Vote responses replace the stored voter list and
 * redraw the toggle. The manualVoteChange flag marks toggle changes made by RefreshVote, so
 * OnVoteClicked sends no request for them.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class GameEndSuggestionPanel : MonoBehaviour {

    [SerializeField] private Text senderName, message, voteCount;
    [SerializeField] private Image drawIcon, resignIcon;
    [SerializeField] private Toggle voteButton;

    private Messages.GameChat suggestionChat;
    private const int BARE_PANEL_HEIGHT = 75;
    private bool manualVoteChange;

    public void SetData(Messages.GameChat chat) {
        suggestionChat = chat;
        senderName.text = suggestionChat.chatOwner.name;
        message.text = suggestionChat.chatMessage;
        // Chat types 2 and 8 show the draw icon and type 3 the resign icon; any other type shows
        // neither.
        drawIcon.gameObject.SetActive(chat.chatType == 2 || chat.chatType == 8);
        resignIcon.gameObject.SetActive(chat.chatType == 3);
        RefreshVote();

        RectTransform me = (RectTransform)transform;
        Vector2 panelSize = me.sizeDelta;
        // The panel grows to fit the wrapped message: a preferred height of 40 gives 40 + 75 =
        // 115.
        panelSize.y = message.preferredHeight + BARE_PANEL_HEIGHT;
        me.sizeDelta = panelSize;
    }

    public long ChatID {
        get {
            // Returns -1 until SetData has stored a chat.
            return suggestionChat != null ? suggestionChat.chatId : -1;
        }
    }

    public void OnVoteClicked(bool vote) {
        if(!manualVoteChange) {
            GameTableController.Instance.SendVoteRequest(suggestionChat.chatId, vote);
        }
    }

    public void RefreshVote() {
        // While this is set, toggle changes made below send no vote.
        manualVoteChange = true;
        voteButton.isOn = false;
        int count = suggestionChat.votedPlayers.Count;
        for (int index = 0; index < count; index++) {
            if (suggestionChat.votedPlayers[index] == PlayerInfo.Instance.playerId) {
                voteButton.isOn = true;
                break;
            }
        }
        voteCount.text = count + "/" + GameTableController.Instance.MyTeamStrength;
        // Uses &= so a disabled toggle never turns back on here; with 3 of 3 votes in, voting is
        // switched off.
        voteButton.interactable &= count < GameTableController.Instance.MyTeamStrength;
        manualVoteChange = false;
    }

    public void OnVoteResponse(Messages.ChatVoteResponse voteResponse) {
        suggestionChat.votedPlayers = voteResponse.votedPlayers;
        RefreshVote();
    }

    public void DisableSuggestion() {
        voteButton.interactable = false;
    }
}
