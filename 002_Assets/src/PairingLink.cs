/*
 * Renders one tournament pairing as a pooled row and hides or shows it based on a search string.
 * SetData is the entry point and works in a fixed order. It clears the previous state, then stores
 * the pairing and works out whether the local player is in it. It then lays out the time and
 * status area by game status, and fills both team holders with reusable player views. Last, it can
 * attach video and applies the search filter. clearAll and clearAllPlayers return every optional
 * widget to hidden, so each SetData call starts from a blank row.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rows are reused: ClearData hides a row and SetData can fill it again with another pairing, so
/// every optional widget has to be reset in clearAll or clearAllPlayers.
/// </summary>
public class PairingLink : MonoBehaviour
{

    [SerializeField]
    private GameObject myProfileBG;

    [SerializeField]
    private GameObject myProfileHeader;

    [SerializeField]
    private Transform timeSlot;

    [SerializeField]
    private Transform requestedTime;

    [SerializeField]
    private Transform startsIn;

    [SerializeField]
    private Text currentTimeSlotText;

    [SerializeField]
    private Text requestedTimeSlotText;

    [SerializeField]
    private CountDownTimer startsInTimer;

    [SerializeField]
    private Text resultText;

    [SerializeField]
    private Image drawIcon;

    [SerializeField]
    private Image winIcon;

    [SerializeField]
    private Button watchButton;

    [SerializeField]
    private Button playButton;

    [SerializeField]
    private Button completedGamesButton;

    [SerializeField]
    private Button timeChangeButton;

    [SerializeField]
    private RectTransform leftProfilesHolder;

    [SerializeField]
    private RectTransform rightProfilesHolder;

    [SerializeField]
    private Text tableNumberText;

    [SerializeField]
    private Text roundNumberText;

    [SerializeField]
    private Image oneVOne;

    [SerializeField]
    private Image fourVFour;

    [SerializeField]
    private GameObject teamABye;

    [SerializeField]
    private GameObject teamBBye;

    /// <summary>
    /// Y offsets for the labels in setPairingInfo, one per entry in its list of transforms. Each
    /// array's length must equal the number of transforms added for that status.
    /// </summary>
    private readonly int[] TWO_TEXTS = { 60, 25 };
    private readonly int[] FOUR_TEXTS = { 60, 25, -25, -60 };
    private readonly int[] SIX_TEXTS = { 80, 50, 15, -15, -50, -80 };
    List<PlayerViewNonGame> playerAList = new List<PlayerViewNonGame>();
    List<PlayerViewNonGame> playerBList = new List<PlayerViewNonGame>();

    /// <summary>
    /// Panel heights: the small height is used for one-vs-one pairings and the big one for every
    /// other game type.
    /// </summary>
    private const int SMALL_PANEL_HEIGHT = 240;
    private const int BIG_PANEL_HEIGHT = 320;
    private const int PANEL_WIDTH = 700;
    private const float FOUR_PROFILE_SCALE = 0.8f;
    private const int PROFILE_HOLDER_WIDTH = 250;

    /// <summary>
    /// Half-spacing of the 2x2 profile grid; InitiateTeam mirrors these signs to reach each cell.
    /// </summary>
    private const float COLUMN_X = 62.5f;
    private const int ROW_PROFILE_Y = 65;

    public PairingItem PairingData {
        get;
        private set;
    }

    public bool AmIPartOfGame {
        get;
        private set;
    }

    public string CategoryName {
        get;
        private set;
    } = "Open";
    public int CurrentRound {
        get;
        private set;
    }

    private TournamentItem tournamentItem;
    private Vector2 panelSize;
    private VideoCallLayer videoCall;

    private TournamentPairing myParent;
    /// <summary>
    /// Callers must pass startTime as the round's base time, because the time slots are minute
    /// offsets from it.
    /// </summary>
    public void SetData(TournamentPairing myParent, PairingItem pairingItem, TournamentItem tournamentItem, int currentRound, DateTime startTime, bool isCurrentRound, bool isVideoWatch, bool showCategory, string searchString) {
        clearAll();
        gameObject.SetActive(true);

        // Orders rows by table, so table 1 goes to sibling index 0 and table 5 to index 4.
        transform.SetSiblingIndex(pairingItem.tableNumber - 1);

        this.myParent = myParent;
        PairingData = pairingItem;
        CurrentRound = currentRound;
        this.tournamentItem = tournamentItem;
        tableNumberText.text = "Table Number : " + PairingData.tableNumber;

        if (showCategory) {
            // If no category ID matches, neither CategoryName nor the round label is changed here.
            foreach (TournamentCategory category in tournamentItem.categoryList) {
                if (category.categoryID == pairingItem.categoryID) {
                    CategoryName = category.categoryName;
                    roundNumberText.text = "Category : " + CategoryName;
                    break;
                }
            }
        }
        else {
            roundNumberText.text = "Round : " + currentRound;
        }

        // Must run before setPairingInfo, which reads AmIPartOfGame to choose layouts and buttons.
        checkAmIPartOfGame();

        if (AmIPartOfGame) {
            myProfileBG.SetActive(true);
            myProfileHeader.SetActive(true);
            if (isCurrentRound) {
                TournamentLobbyController.Instance.MyPairingItem = pairingItem;
            }

        }
        else {
            myProfileBG.SetActive(false);
            myProfileHeader.SetActive(false);
        }

        setPairingInfo(startTime);
        addPlayerProfiles();

        if (isVideoWatch) {
            SetupVideoWatch();
        }

        // Reapplies the caller's current filter so a refilled row obeys the search box at once.
        OnSearchInput(searchString);
    }

    public void OnSearchInput(string searchString) {
        // A cleared row (after ClearData) has no pairing and stays hidden whatever the search.
        if (PairingData == null) {
            gameObject.SetActive(false);
            return;
        }

        // A null or empty search shows the row. Otherwise a table-number substring match shows it,
        // for example "2" matches tables 2, 12 and 20. Failing that, a case-insensitive
        // player-name match on either team shows it.
        if (searchString != null && searchString.Length > 0) {
            searchString = searchString.ToLower();
            if (!PairingData.tableNumber.ToString().Contains(searchString)) {
                bool found = false;
                foreach (TournamentPlayer player in PairingData.teamAPlayers) {
                    if (player.name.ToLower().Contains(searchString)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    foreach (TournamentPlayer player in PairingData.teamBPlayers) {
                        if (player.name.ToLower().Contains(searchString)) {
                            found = true;
                            break;
                        }
                    }
                }

                gameObject.SetActive(found);
                return;
            }
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Scans team A and then team B for the local player's ID and stops at the first hit.
    /// </summary>
    void checkAmIPartOfGame() {
        AmIPartOfGame = false;
        for (int i = 0; i < PairingData.teamAPlayers.Count; i++) {
            if (PairingData.teamAPlayers[i].playerId == PlayerInfo.Instance.playerId) {
                AmIPartOfGame = true;
                break;
            }
        }

        if (!AmIPartOfGame) {
            for (int i = 0; i < PairingData.teamBPlayers.Count; i++) {
                if (PairingData.teamBPlayers[i].playerId == PlayerInfo.Instance.playerId) {
                    AmIPartOfGame = true;
                    break;
                }
            }
        }
    }


    private void setPairingInfo(DateTime startTime) {
        // Transforms are added in pairs (label, value) in display order, and the final loop gives
        // them the matching yPositions entries by index.
        List<Transform> requiredToPositioned = new List<Transform>();
        requiredToPositioned.Add(timeSlot);
        requiredToPositioned.Add(currentTimeSlotText.transform);

        // selectedTimeSlot is a minute offset, so a start of 10:00 with slot 90 shows "11:30" in
        // 12-hour format with its AM/PM designator.
        currentTimeSlotText.text = startTime.AddMinutes(PairingData.selectedTimeSlot).ToString("hh:mm tt");

        int[] yPositions;
        bool hasRequestedTimeSlot = PairingData.requestedTimeSlotList != null && PairingData.requestedTimeSlotList.Count > 0;

        switch ((MessageDataConstants.PairingLinkStatus)PairingData.gameStatus) {
            case MessageDataConstants.PairingLinkStatus.NotStarted:
                // The requested-slot pair goes in between the time slot and the countdown, giving
                // six rows: 80, 50, 15, -15, -50, -80.
                if (AmIPartOfGame && hasRequestedTimeSlot) {
                    yPositions = SIX_TEXTS;
                    requestedTime.gameObject.SetActive(true);
                    requestedTimeSlotText.gameObject.SetActive(true);
                    requestedTimeSlotText.text = string.Join(", ", PairingData.requestedTimeSlotList.ConvertAll(slot => startTime.AddMinutes(slot).ToString("hh:mm tt")));
                    requiredToPositioned.Add(requestedTime);
                    requiredToPositioned.Add(requestedTimeSlotText.transform);
                }
                else {
                    yPositions = FOUR_TEXTS;
                }

                startsIn.gameObject.SetActive(true);
                startsInTimer.gameObject.SetActive(true);
                // gameStartsIn was measured when the pairing list arrived, so the time since then
                // is subtracted. For example, 300000 ms with 20 s elapsed (200,000,000 ticks /
                // 10,000) leaves 280000 ms.
                startsInTimer.CountdownTimeInMilli = PairingData.gameStartsIn - (DateTime.Now.Ticks - TournamentLobbyController.Instance.PairingReceivedTime) / TimeSpan.TicksPerMillisecond;
                startsInTimer.StartCountdown();

                if (AmIPartOfGame) {
                    // The 60000L keeps the minutes-to-milliseconds product in long arithmetic.
                    // With timeSlotChangeBefore = 10, the change is offered only while more than
                    // 600000 ms remain.
                    bool canShowTimeChange = (PairingData.gameStartsIn > (tournamentItem.timeSlotChangeBefore * 60000L));
                    if (canShowTimeChange) {
                        // Callback registered with the same threshold. It sets gameStartsIn to
                        // exactly the threshold, so the strict greater-than test above is false
                        // afterward, and it asks for a fresh pairing list.
                        startsInTimer.SetIntermediateCallbacks((data) => {
                            PairingData.gameStartsIn = tournamentItem.timeSlotChangeBefore * 60000L;
                            TournamentLobbyController.Instance.RequestCurrentRoundPairingList();
                        }, tournamentItem.timeSlotChangeBefore * 60000L);
                    }

                    // The button stays available after the change window if a request already
                    // exists, so the player can still view it.
                    if (canShowTimeChange || hasRequestedTimeSlot) {
                        timeChangeButton.gameObject.SetActive(true);
                    }
                }
                requiredToPositioned.Add(startsIn);
                requiredToPositioned.Add(startsInTimer.transform);
                break;
            // Only the two time-slot transforms are positioned, and the Play or Watch choice
            // depends on membership.
            case MessageDataConstants.PairingLinkStatus.Running:
                yPositions = TWO_TEXTS;

                if (AmIPartOfGame) {
                    playButton.gameObject.SetActive(true);
                }
                else {
                    watchButton.gameObject.SetActive(true);
                }

                break;
            case MessageDataConstants.PairingLinkStatus.Draw:
                yPositions = TWO_TEXTS;

                drawIcon.gameObject.SetActive(true);
                completedGamesButton.gameObject.SetActive(true);
                break;
            default:
                yPositions = TWO_TEXTS;

                resultText.gameObject.SetActive(true);
                winIcon.gameObject.SetActive(true);

                // Absolute values are taken first so that repeated renders of a pooled row don't
                // keep flipping signs.
                float resultPosX = System.Math.Abs(resultText.transform.localPosition.x);
                float winPosX = System.Math.Abs(winIcon.transform.localPosition.x);

                // Status 2 shows "1  -  0" with the win icon at negative x. Any other status that
                // reaches here shows "0  -  1" with the result text at negative x instead.
                if (PairingData.gameStatus == 2) {
                    resultText.text = "1  -  0";
                    winPosX = -winPosX;
                }
                else {
                    resultText.text = "0  -  1";
                    resultPosX = -resultPosX;
                }

                winIcon.transform.SetXPos(winPosX);
                resultText.transform.SetXPos(resultPosX);
                completedGamesButton.gameObject.SetActive(true);
                break;
        }

        int size = yPositions.Length;
        for (int i = 0; i < size; i++) {
            // Indexes the transform list by the array length, so the two counts must agree or this
            // throws.
            requiredToPositioned[i].transform.SetYPos(yPositions[i]);
        }
    }

    private void addPlayerProfiles() {
        clearAllPlayers();

        // Defaults apply to any game type other than the two handled cases: one profile per team
        // at (-62.5, 65) on the big panel.
        int height = BIG_PANEL_HEIGHT;
        float teamAScale = 1f;
        float teamBScale = 1f;
        float xPos = -COLUMN_X;
        float yPos = ROW_PROFILE_Y;
        int requiredTeamACount = 1;
        int requiredTeamBCount = 1;

        switch ((MessageDataConstants.GameType)tournamentItem.template.gameType) {
            case MessageDataConstants.GameType.OneVsOne:
                height = SMALL_PANEL_HEIGHT;
                xPos = 0;
                yPos = 0;
                oneVOne.gameObject.SetActive(true);
                break;
            case MessageDataConstants.GameType.TeamVsTeam:
                requiredTeamACount = 4;
                requiredTeamBCount = 4;
                teamAScale = teamBScale = FOUR_PROFILE_SCALE;
                fourVFour.gameObject.SetActive(true);
                break;
        }

        // Keeps the RectTransform's sizeDelta and overwrites only its width and height.
        panelSize = ((RectTransform)transform).sizeDelta;
        panelSize.x = PANEL_WIDTH;
        panelSize.y = height;
        ((RectTransform)transform).sizeDelta = panelSize;

        // The coordinates are passed by value, so team B starts from the same position inside its
        // own holder.
        InitiateTeam(true, requiredTeamACount, teamAScale, xPos, yPos);
        InitiateTeam(false, requiredTeamBCount, teamBScale, xPos, yPos);
    }

    /// <summary>
    /// Fills one side's holder with teamCount views. A team with no real players shows its bye
    /// marker instead.
    /// </summary>
    private void InitiateTeam(bool isTeamA, int teamCount, float teamScale, float xPos, float yPos) {
        List<TournamentPlayer> list;
        List<PlayerViewNonGame> playerViewList;
        Transform holder;
        GameObject byeView;

        if (isTeamA) {
            list = PairingData.teamAPlayers;
            holder = leftProfilesHolder;
            playerViewList = playerAList;
            byeView = teamABye;
        }
        else {
            list = PairingData.teamBPlayers;
            holder = rightProfilesHolder;
            playerViewList = playerBList;
            byeView = teamBBye;
        }

        int requiredCount = 0;
        // Only entries with a positive playerId count as real players, and that count sets the
        // view width: 230 for zero or one, 130 for more.
        foreach (TournamentPlayer player in list) {
            if (player.playerId > 0) {
                requiredCount++;
            }
        }

        float width = (requiredCount <= 1) ? 230 : 130;
        if (requiredCount > 0) {
            for (int i = 0; i < teamCount; i++) {
                PlayerViewNonGame player = GetPlayerView(playerViewList, holder);
                player.ClearPlayer();
                // Slots past the real-player count are still shown, but left cleared as empty
                // placeholders.
                if (i < requiredCount) {
                    player.SetPlayerData(list[i], tournamentItem.tID);
                }

                player.gameObject.SetActive(true);
                player.transform.localScale = new Vector3(teamScale, teamScale);
                player.transform.localPosition = new Vector3(xPos, yPos);
                player.transform.SetWidth(width);

                // Flipping x after every view and y after the second one gives (-62.5, 65), (62.5,
                // 65), (-62.5, -65), (62.5, -65) for four players. In one-vs-one, (0, 0) stays
                // put.
                xPos = -xPos;
                if (i == 1) {
                    yPos = -yPos;
                }
            }
        }
        else {
            byeView.SetActive(true);
        }
    }

    /// <summary>
    /// Pool lookup that returns the first inactive view, or creates one under the holder. It
    /// depends on clearAllPlayers deactivating the views before each layout.
    /// </summary>
    private PlayerViewNonGame GetPlayerView(List<PlayerViewNonGame> playerList, Transform parent) {
        int size = playerList.Count;
        for (int i = 0; i < size; i++) {
            if (!playerList[i].gameObject.activeSelf) {
                return playerList[i];
            }
        }

        PlayerViewNonGame newObj = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(parent);
        playerList.Add(newObj);
        return newObj;
    }

    private void SetupVideoWatch() {
        // Video is set up only when the pairing has a positive board ID. The layer is created once
        // and then reused across refills.
        if (PairingData.boardId > 0) {
            if (videoCall == null) {
                videoCall = PrefabHandler.Instance.getNewPrefab<VideoCallLayer>(leftProfilesHolder.transform.parent);
            }
            List<BasePlayerView> list = new List<BasePlayerView>();
            foreach (BasePlayerView playerView in playerAList) {
                if (playerView.gameObject.activeSelf) {
                    // Counts every pooled view, active or not. When the pool holds fewer than two,
                    // the single view's video fills the whole holder.
                    if (playerAList.Count < 2) {
                        playerView.VideoHolderSize = leftProfilesHolder.sizeDelta;
                    }
                    playerView.StretchVideo = true;
                    list.Add(playerView);
                }
            }

            foreach (BasePlayerView playerView in playerBList) {
                if (playerView.gameObject.activeSelf) {
                    if (playerBList.Count < 2) {
                        playerView.VideoHolderSize = rightProfilesHolder.sizeDelta;
                    }
                    playerView.StretchVideo = true;
                    list.Add(playerView);
                }
            }

            // Views go in team A first, then team B, and the board ID is passed as a string.
            videoCall.SetCallData(PairingData.boardId + "", true, list, 0);
        }
    }

    private void clearAllPlayers() {
        int size = playerAList.Count;
        for (int i = 0; i < size; i++) {
            playerAList[i].gameObject.SetActive(false);
        }

        size = playerBList.Count;
        for (int i = 0; i < size; i++) {
            playerBList[i].gameObject.SetActive(false);
        }

        teamABye.SetActive(false);
        teamBBye.SetActive(false);
    }

    /// <summary>
    /// Nulling PairingData is what makes OnSearchInput hide a cleared row. CategoryName and
    /// CurrentRound are not reset here.
    /// </summary>
    private void clearAll() {
        PairingData = null;

        AmIPartOfGame = false;
        requestedTime.gameObject.SetActive(false);
        requestedTimeSlotText.gameObject.SetActive(false);
        startsIn.gameObject.SetActive(false);
        // Stops any running countdown so a reused row can't carry the old pairing's timer.
        startsInTimer.KillTimer(false);
        startsInTimer.gameObject.SetActive(false);

        resultText.text = "";
        winIcon.gameObject.SetActive(false);
        drawIcon.gameObject.SetActive(false);
        watchButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);
        completedGamesButton.gameObject.SetActive(false);
        timeChangeButton.gameObject.SetActive(false);

        tableNumberText.text = "";

        oneVOne.gameObject.SetActive(false);
        fourVFour.gameObject.SetActive(false);

        if (videoCall != null) {
            videoCall.ResetCall();
        }
    }

    public void ClearData() {
        clearAll();
        gameObject.SetActive(false);
    }

    public void OnPlayClick() {
        AudioObject.Instance.PlayButtonClick();
        // Asks to join the board of this pairing. The button is shown only for a running game that
        // includes the local player.
        BaseController.Instance.SendPlayerJoin(PairingData.boardId);
    }

    public void OnTimeChangeClick() {
        AudioObject.Instance.PlayButtonClick();
        // With pending requests it opens the popup for those requests. Otherwise it asks the lobby
        // for the slots that are open.
        if (PairingData.requestedTimeSlotList != null && PairingData.requestedTimeSlotList.Count > 0) {
            TournamentLobbyController.Instance.ShowRequestedTimeSlotDisplayPopup(PairingData);
        }
        else {
            TournamentLobbyController.Instance.RequestAvailableSlotList();
        }
    }

    public void OnWatchClick() {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendWatchGame(PairingData.boardId);
    }

    public void OnCompletedGameClick() {
        // Completed games without a board ID ignore the click, with no sound and no request.
        if (PairingData.boardId > 0) {
            AudioObject.Instance.PlayButtonClick();
            BaseController.Instance.SendCompletedGameWatch(PairingData.boardId);
        }
    }

    /// <summary>
    /// Only rows with a video layer respond. The parent is passed this row so that it can mute the
    /// others.
    /// </summary>
    public void ClickedMe() {
        if (videoCall != null) {
            myParent.MuteAll(this);
        }
    }

    /// <summary>
    /// The profile highlight follows the volume (on above 0.5), which overrides the membership
    /// state set in SetData.
    /// </summary>
    public void SetVolume(float volume) {
        if (videoCall != null) {
            videoCall.SetVolume(volume);
            myProfileBG.SetActive(volume > 0.5f);
        }
    }


}
