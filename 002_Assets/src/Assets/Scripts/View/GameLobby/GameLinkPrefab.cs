/*
 * Fills one lobby card from a BaseGameLink message. SetGameLink resets the card, picks the
 * time-control icon, sets the variant, rated and time texts, and shows the button or result that
 * fits the link status and whether the local player is on a team; it then calls AddProfiles.
 * AddProfiles sizes the card for the game type, sets team labels and join panels, and lays out
 * portraits through InitiateTeam, which takes pooled views from GetPlayerView. The stored message
 * is read later by the ID getters and the button handlers, so SetGameLink must run before them,
 * and Awake must run before SetGameLink.
 */
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class GameLinkPrefab : MonoBehaviour
{
    [SerializeField]
    private Text gameVariantText, ratedText, gameTimeText, resultText;
    [SerializeField]
    private Image drawIcon, winIcon;
    [SerializeField]
    private Button watchButton, playButton, withdrawButton, completedGamesButton, cancelButton;
    [SerializeField]
    private GameObject innerPanel;
    [SerializeField]
    private Image academyIcon, globalIcon, academyBG, globalBG;
    [SerializeField]
    private RectTransform bulletIcon, blitzIcon, rapidIcon, classicIcon, dailyIcon;
    [SerializeField]
    private Transform profilesHolder;
    [SerializeField]
    private GameObject computerIcon;
    [SerializeField]
    private Text computerName;
    [SerializeField]
    private PlayerJoinPanel leftPlayerPanel, rightPlayerPanel;
    [SerializeField]
    private Text teamAName, teamBName;
    [SerializeField]
    private Image oneVOne, oneVFour, fourVFour;

    /// <summary>
    /// Horizontal offsets for the win trophy and score text; both are negated when team A wins,
    /// which moves them to the left side.
    /// </summary>
    private const int WIN_TROPHY_X_POS = 50;
    private const int WIN_TEXT_X_POS = -20;

    /// <summary>
    /// Each time icon's authored Y offset, captured in Awake; SetGameLink adds the time text's
    /// current Y to it, so these must stay the original values and never be overwritten with moved
    /// positions.
    /// </summary>
    private float bulletYPos;
    private float blitzYPos;
    private float rapidYPos;
    private float classicYPos;
    private float dailyYPos;

    /// <summary>
    /// One-vs-one uses the short height, and every other game type keeps the tall one so that two
    /// rows of portraits fit.
    /// </summary>
    private const int SMALL_PANEL_HEIGHT = 240;
    private const int BIG_PANEL_HEIGHT = 320;
    private const int PANEL_WIDTH = 600;
    private Vector2 panelSize;

    /// <summary>
    /// A single portrait sits at ±185; four portraits use two columns at ±235 and ±135 with rows at
    /// ±65, scaled to 0.8.
    /// </summary>
    private const int SINGLE_PROFILE_X = 185;
    private const float FOUR_PROFILE_SCALE = 0.8f;
    private const int COL_ONE_PROFILE_X = 235;
    private const int COL_TWO_PROFILE_X = 135;
    private const int ROW_PROFILE_Y = 65;

    /// <summary>
    /// Y slots for the three info texts: with a button they use slots 0–2 (60, 30, 0); with no
    /// button they move down to slots 1–3 (30, 0, -30) to fill the empty space.
    /// </summary>
    private readonly int[] TEXT_POS = new int[] { 60, 30, 0, -30, -60 };

    /// <summary>
    /// Last message passed to SetGameLink; it stays null until then, which the GameLinkID, JoinType
    /// and isAcademicWar getters check for.
    /// </summary>
    private BaseGameLink gameLinkMessage;
    /// <summary>
    /// Pool of portrait views; hidden entries are reused by GetPlayerView instead of creating new
    /// prefabs.
    /// </summary>
    private List<PlayerViewNonGame> playerList = new List<PlayerViewNonGame>();

    /// <summary>
    /// Records the icons' starting heights before SetGameLink moves them, so repeated calls don't
    /// stack offsets.
    /// </summary>
    private void Awake()
    {
        bulletYPos = bulletIcon.localPosition.y;
        blitzYPos = blitzIcon.localPosition.y;
        rapidYPos = rapidIcon.localPosition.y;
        classicYPos = classicIcon.localPosition.y;
        dailyYPos = dailyIcon.localPosition.y;
    }

    /// <summary>
    /// Returns true when the local player is on one of the teams or a join slot is open to them. A
    /// status of 6 or more hides the card and returns false without touching its contents.
    /// </summary>
    public bool SetGameLink(BaseGameLink gameLinkMessage)
    {
        if (gameLinkMessage.linkStatus >= 6)
        {
            ShrinkMe(false);
            return false;
        }
        // The card is reused, so every toggled element is turned off first and only the ones
        // matching this link are turned back on.
        clearAll();
        this.gameLinkMessage = gameLinkMessage;

        RectTransform timeIcon = null;
        float iconYPos = 0f;
        switch ((MessageDataConstants.GameSubVariation)gameLinkMessage.gameTemplate.gameSubVariation)
        {
            case MessageDataConstants.GameSubVariation.Bullet:
                timeIcon = bulletIcon;
                iconYPos = bulletYPos;
                break;
            case MessageDataConstants.GameSubVariation.Blitz:
                timeIcon = blitzIcon;
                iconYPos = blitzYPos;
                break;
            case MessageDataConstants.GameSubVariation.Rapid:
                timeIcon = rapidIcon;
                iconYPos = rapidYPos;
                break;
            case MessageDataConstants.GameSubVariation.Classic:
                timeIcon = classicIcon;
                iconYPos = classicYPos;
                break;
            case MessageDataConstants.GameSubVariation.DailyChess:
                timeIcon = dailyIcon;
                iconYPos = dailyYPos;
                break;
        }

        // The academy background shows for every link; both badge icons and the global background
        // stay hidden.
        academyIcon.gameObject.SetActive(false);
        globalIcon.gameObject.SetActive(false);
        academyBG.gameObject.SetActive(true);
        globalBG.gameObject.SetActive(false);

        // Puts the texts back in their with-button slots; the noButton branch below may move them
        // down one slot.
        ViewUtils.SetYPos(gameVariantText.transform, TEXT_POS[0]);
        ViewUtils.SetYPos(ratedText.transform, TEXT_POS[1]);
        ViewUtils.SetYPos(gameTimeText.transform, TEXT_POS[2]);

        gameVariantText.text = ((MessageDataConstants.GameVariation)this.gameLinkMessage.gameTemplate.gameVariation).ToString();
        ratedText.text = this.gameLinkMessage.isRated ? "Rated" : "Non-Rated";
        gameTimeText.text = Utilities.GetGameTimeDisplay(this.gameLinkMessage.gameTemplate.duration, this.gameLinkMessage.gameTemplate.incrementTime, this.gameLinkMessage.gameTemplate.gameSubVariation, true);

        bool noButton = false;
        bool showJoin = false;
        // Team membership is worked out once and used both for the button choice and by
        // AddProfiles, which offers no join to team members.
        bool inTeamA = Utilities.AmIPartOfTheTeam(this.gameLinkMessage.teamAPlayers);
        bool inTeamB = Utilities.AmIPartOfTheTeam(this.gameLinkMessage.teamBPlayers);

        switch ((MessageDataConstants.GameLinkStatus)this.gameLinkMessage.linkStatus)
        {
            case MessageDataConstants.GameLinkStatus.Open:
            case MessageDataConstants.GameLinkStatus.Registering:
                showJoin = true;
                // The first team-A player is treated as the creator and gets Cancel; other members
                // get Withdraw, and outsiders get no button, which moves the texts down.
                if (this.gameLinkMessage.teamAPlayers[0].playerId == PlayerInfo.Instance.playerId)
                    cancelButton.gameObject.SetActive(true);
                else if (inTeamA | inTeamB)
                    withdrawButton.gameObject.SetActive(true);
                else
                    noButton = true;
                break;
            // Started games still show join panels; members get Play and everyone else gets no
            // button.
            case MessageDataConstants.GameLinkStatus.GameStarted:
                showJoin = true;
                if (inTeamA | inTeamB)
                    playButton.gameObject.SetActive(true);
                else
                    noButton = true;
                break;
            // showJoin stays false here, so the join panels are hidden; members can Play and
            // others Watch.
            case MessageDataConstants.GameLinkStatus.RegClosed:
                if (inTeamA | inTeamB)
                    playButton.gameObject.SetActive(true);
                else
                    watchButton.gameObject.SetActive(true);
                break;
            case MessageDataConstants.GameLinkStatus.Completed:
                // winTeam 3 shows the draw icon. Any other value shows the trophy with "0 - 1" on
                // the right, and winTeam 1 mirrors it to the left with "1 - 0": the trophy goes to
                // X -50 and the text to X 20.
                if (this.gameLinkMessage.winTeam == 3)
                {
                    drawIcon.gameObject.SetActive(true);
                }
                else
                {
                    winIcon.gameObject.SetActive(true);
                    resultText.text = "0 - 1";
                    int trophyX = WIN_TROPHY_X_POS;
                    int textX = WIN_TEXT_X_POS;
                    if (this.gameLinkMessage.winTeam == 1)
                    {
                        trophyX = -trophyX;
                        textX = -textX;
                        resultText.text = "1 - 0";
                    }
                    ViewUtils.SetXPos(winIcon.transform, trophyX);
                    ViewUtils.SetXPos(resultText.transform, textX);
                }
                completedGamesButton.gameObject.SetActive(true);
                break;
        }

        // With no button, the texts take slots 1–3 so the block stays centred.
        if (noButton)
        {
            ViewUtils.SetYPos(gameVariantText.transform, TEXT_POS[1]);
            ViewUtils.SetYPos(ratedText.transform, TEXT_POS[2]);
            ViewUtils.SetYPos(gameTimeText.transform, TEXT_POS[3]);
        }

        // Centres the icon and the time text as one row. With a 40-wide icon and 160-wide text,
        // xPos starts at -100, the icon centre goes to -80 and the text X becomes -60. The icon's
        // Y adds the text's final Y, so this must come after the noButton shift.
        timeIcon.gameObject.SetActive(true);
        iconYPos += gameTimeText.transform.localPosition.y;
        float xPos = -(timeIcon.sizeDelta.x + gameTimeText.preferredWidth) / 2f;
        ViewUtils.SetPosition(timeIcon, xPos + timeIcon.sizeDelta.x * 0.5f, iconYPos);
        xPos += timeIcon.sizeDelta.x;
        ViewUtils.SetXPos(gameTimeText.transform, xPos);

        // AddProfiles is evaluated first, so the portraits are always laid out; the membership
        // flags are then ORed into its join result.
        return AddProfiles(showJoin, inTeamA, inTeamB) | inTeamA | inTeamB;
    }

    /// <summary>
    /// Lays out both teams for the template's game type and returns whether a join slot is offered
    /// on either side.
    /// </summary>
    private bool AddProfiles(bool showJoinButton, bool amIInTeamA, bool amIInTeamB)
    {
        clearAllPlayers();
        // The defaults describe a tall card with two-column, two-row layouts; each game-type case
        // below overrides the counts, scales, positions and height.
        int panelHeight = BIG_PANEL_HEIGHT;
        float teamAScale = 1f;
        float teamBScale = 1f;
        float[] teamAXPos = new float[] { -COL_ONE_PROFILE_X, -COL_TWO_PROFILE_X };
        float[] teamBXPos = new float[] { COL_TWO_PROFILE_X, COL_ONE_PROFILE_X };
        float teamAYPos = ROW_PROFILE_Y;
        float teamBYPos = ROW_PROFILE_Y;
        int teamACount = 1;
        int teamBCount = 1;
        string teamAText = "";
        string teamBText = "";

        switch ((MessageDataConstants.GameType)gameLinkMessage.gameTemplate.gameType)
        {
            // Single portraits at ±185 on the centre line of the short card.
            case MessageDataConstants.GameType.OneVsOne:
                teamACount = 1;
                teamBCount = 1;
                panelHeight = SMALL_PANEL_HEIGHT;
                teamAXPos = new float[] { -SINGLE_PROFILE_X };
                teamBXPos = new float[] { SINGLE_PROFILE_X };
                teamAYPos = 0f;
                teamBYPos = 0f;
                oneVOne.gameObject.SetActive(true);
                break;
            // Team A is one portrait on the centre line and team B four scaled ones. The oneVFour
            // graphic gets a positive X scale here; TeamVsOne forces it negative, which mirrors
            // it. Labels are filled only when group names exist.
            case MessageDataConstants.GameType.OneVsTeam:
                {
                    teamACount = 1;
                    teamBCount = 4;
                    teamBScale = FOUR_PROFILE_SCALE;
                    teamAXPos = new float[] { -SINGLE_PROFILE_X };
                    teamAYPos = 0f;
                    oneVFour.gameObject.SetActive(true);
                    Vector2 scale = oneVFour.transform.localScale;
                    scale.x = scale.x > 0f ? scale.x : -scale.x;
                    oneVFour.transform.localScale = scale;
                    if (gameLinkMessage.selectedGroupNames != null && gameLinkMessage.selectedGroupNames.Count > 0)
                    {
                        teamAText = gameLinkMessage.teamAPlayers[0].name;
                        teamBText = gameLinkMessage.selectedGroupNames[0];
                    }
                    break;
                }
            case MessageDataConstants.GameType.TeamVsOne:
                {
                    teamACount = 4;
                    teamBCount = 1;
                    teamAScale = FOUR_PROFILE_SCALE;
                    teamBXPos = new float[] { SINGLE_PROFILE_X };
                    teamBYPos = 0f;
                    oneVFour.gameObject.SetActive(true);
                    Vector2 scale = oneVFour.transform.localScale;
                    scale.x = scale.x < 0f ? scale.x : -scale.x;
                    oneVFour.transform.localScale = scale;
                    if (gameLinkMessage.selectedGroupNames != null && gameLinkMessage.selectedGroupNames.Count > 0)
                    {
                        teamAText = gameLinkMessage.selectedGroupNames[0];
                        // Without a second group name, the label falls back to the first team-B
                        // player's name and then to the first group name.
                        if (gameLinkMessage.selectedGroupNames.Count > 1)
                            teamBText = gameLinkMessage.selectedGroupNames[1];
                        else if (gameLinkMessage.teamBPlayers.Count > 0)
                            teamBText = gameLinkMessage.teamBPlayers[0].name;
                        else
                            teamBText = teamAText;
                    }
                    break;
                }
            case MessageDataConstants.GameType.TeamVsTeam:
                teamACount = 4;
                teamBCount = 4;
                teamAScale = FOUR_PROFILE_SCALE;
                teamBScale = FOUR_PROFILE_SCALE;
                fourVFour.gameObject.SetActive(true);
                // With a single group name, that name labels both sides.
                if (gameLinkMessage.selectedGroupNames != null && gameLinkMessage.selectedGroupNames.Count > 0)
                {
                    teamAText = gameLinkMessage.selectedGroupNames[0];
                    if (gameLinkMessage.selectedGroupNames.Count > 1)
                        teamBText = gameLinkMessage.selectedGroupNames[1];
                    else
                        teamBText = teamAText;
                }
                break;
        }

        teamAName.text = teamAText;
        teamBName.text = teamBText;

        // The card's own RectTransform is set to a fixed 600 width and the chosen height.
        RectTransform rectTransform = (RectTransform)transform;
        panelSize = rectTransform.sizeDelta;
        panelSize.x = PANEL_WIDTH;
        panelSize.y = panelHeight;
        rectTransform.sizeDelta = panelSize;

        // Join panels are visible only when SetGameLink asked for them: for open, registering or
        // started links.
        leftPlayerPanel.gameObject.SetActive(showJoinButton);
        rightPlayerPanel.gameObject.SetActive(showJoinButton);

        // A player already on a team is never offered a join. joinStatus 2 closes team A's slot
        // and 1 closes team B's. Otherwise a side offers a join while it has fewer players than
        // its count: TeamVsTeam with 3 team-A players and joinStatus 0 shows join on A.
        showJoinButton = showJoinButton && !amIInTeamA && !amIInTeamB;
        bool showJoinTeamA = showJoinButton && gameLinkMessage.joinStatus != 2 && gameLinkMessage.teamAPlayers.Count < teamACount;
        bool showJoinTeamB = showJoinButton && gameLinkMessage.joinStatus != 1 && gameLinkMessage.teamBPlayers.Count < teamBCount;
        // A 320-high card gives a 195 × 238 join panel, and a 240-high card gives 195 × 170.
        Vector2 joinPanelSize = new Vector2(195f, (panelHeight - 40) * 0.85f);

        if (leftPlayerPanel.gameObject.activeSelf)
            leftPlayerPanel.SetData(joinPanelSize, gameLinkMessage.teamAPlayers.Count, teamACount, showJoinTeamA, true, gameLinkMessage.gameLinkId, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.duration);
        InitiateTeam(gameLinkMessage.teamAPlayers, teamACount, teamAScale, teamAXPos, teamAYPos, showJoinTeamA);

        // A computer opponent takes team B's place: the right panel gets zero counts and no join,
        // no team-B portraits are made, and the level number is shown as the name.
        if (gameLinkMessage.computerLevel > 0)
        {
            if (rightPlayerPanel.gameObject.activeSelf)
                rightPlayerPanel.SetData(joinPanelSize, 0, 0, false, false, gameLinkMessage.gameLinkId, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.duration);
            computerIcon.SetActive(true);
            computerName.text = gameLinkMessage.computerLevel.ToString();
        }
        else
        {
            if (rightPlayerPanel.gameObject.activeSelf)
                rightPlayerPanel.SetData(joinPanelSize, gameLinkMessage.teamBPlayers.Count, teamBCount, showJoinTeamB, false, gameLinkMessage.gameLinkId, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.duration);
            InitiateTeam(gameLinkMessage.teamBPlayers, teamBCount, teamBScale, teamBXPos, teamBYPos, showJoinTeamB);
        }

        return showJoinTeamA | showJoinTeamB;
    }

    /// <summary>
    /// Creates teamCount portraits, fills the first playerCount with data and leaves the rest empty
    /// as placeholders. From status 4 upward only real players are drawn: one or two sit on the
    /// centre line, three or four use the ±65 rows, and more than one are scaled to 0.8.
    /// </summary>
    private void InitiateTeam(List<BasePlayer> playerData, int teamCount, float teamScale, float[] xPos, float yPos, bool showJoinTeam)
    {
        int playerCount = playerData.Count;
        // Portraits are 130 wide when the team has more than one player and 230 otherwise.
        float width = playerCount > 1 ? 130 : 230;
        if (gameLinkMessage.linkStatus >= 4)
        {
            teamCount = playerCount;
            yPos = playerCount < 3 ? 0 : ROW_PROFILE_Y;
            teamScale = playerCount > 1 ? FOUR_PROFILE_SCALE : 1f;
        }

        for (int i = 0; i < teamCount; i++)
        {
            PlayerViewNonGame playerView = GetPlayerView();
            // A pooled view may still hold earlier data, so it is cleared before the optional
            // SetPlayerData.
            playerView.ClearPlayer();
            if (i < playerCount)
                playerView.SetPlayerData(playerData[i], "", true, false);
            playerView.gameObject.SetActive(true);
            playerView.transform.localScale = new Vector3(teamScale, teamScale);

            // With exactly three players and no join slot, the first portrait sits between the
            // columns on the top row and the other two fill the bottom row. With xPos {-235,-135}
            // and yPos 65, player 0 goes to (-185, 65), player 1 to (-235, -65) and player 2 to
            // (-135, -65).
            if (!showJoinTeam && playerCount == 3)
            {
                if (i == 0)
                {
                    playerView.transform.localPosition = new Vector3((xPos[0] + xPos[1]) / 2f, yPos);
                    yPos = -yPos;
                }
                else
                {
                    playerView.transform.localPosition = new Vector3(xPos[(i + 1) % xPos.Length], yPos);
                }
            }
            else if (teamCount == 1)
            {
                // A single slot is centred between two columns, or uses the only X given.
                if (xPos.Length > 1)
                    playerView.transform.localPosition = new Vector3((xPos[0] + xPos[1]) / 2f, yPos);
                else
                    playerView.transform.localPosition = new Vector3(xPos[0], yPos);
            }
            else
            {
                // Slots alternate between columns and the row flips after the second slot, so four
                // slots fill top-left, top-right, bottom-left, bottom-right.
                playerView.transform.localPosition = new Vector3(xPos[i % xPos.Length], yPos);
                if (i == 1)
                    yPos = -yPos;
            }
            ViewUtils.SetWidth(playerView.transform, width);
        }
    }

    /// <summary>
    /// Returns the first inactive pooled view, or creates one under profilesHolder and adds it to
    /// the pool. Callers must activate the view they get, or it would be handed out again.
    /// </summary>
    private PlayerViewNonGame GetPlayerView()
    {
        int count = playerList.Count;
        for (int i = 0; i < count; i++)
        {
            if (!playerList[i].gameObject.activeSelf)
                return playerList[i];
        }
        PlayerViewNonGame playerView = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(profilesHolder, true);
        playerList.Add(playerView);
        return playerView;
    }

    /// <summary>
    /// Hides every pooled view so the next layout reuses them from the start.
    /// </summary>
    private void clearAllPlayers()
    {
        for (int i = 0, count = playerList.Count; i < count; i++)
            playerList[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns 0 until a link has been set.
    /// </summary>
    public long GameLinkID
    {
        get
        {
            if (gameLinkMessage == null)
                return 0L;
            return gameLinkMessage.gameLinkId;
        }
    }

    public int JoinType
    {
        get
        {
            if (gameLinkMessage == null)
                return 0;
            return gameLinkMessage.joinStatus;
        }
    }

    /// <summary>
    /// True when the stored link carries a positive institution id.
    /// </summary>
    public bool isAcademicWar => gameLinkMessage != null && gameLinkMessage.institutionId > 0;

    public void ShrinkMe(bool animate)
    {
        // SetGameLink calls this for links with status 6 or higher.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the card and resets its scale to full size.
    /// </summary>
    public void ExpandMe(bool animate)
    {
        gameObject.SetActive(true);
        transform.localScale = new Vector3(1f, 1f);
    }

    /// <summary>
    /// Turns off every element that SetGameLink or AddProfiles may turn on; portrait views are
    /// reset separately by clearAllPlayers.
    /// </summary>
    private void clearAll()
    {
        bulletIcon.gameObject.SetActive(false);
        blitzIcon.gameObject.SetActive(false);
        rapidIcon.gameObject.SetActive(false);
        classicIcon.gameObject.SetActive(false);
        dailyIcon.gameObject.SetActive(false);
        resultText.text = "";
        winIcon.gameObject.SetActive(false);
        drawIcon.gameObject.SetActive(false);
        watchButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);
        withdrawButton.gameObject.SetActive(false);
        completedGamesButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        teamAName.text = "";
        teamBName.text = "";
        computerIcon.SetActive(false);
        computerName.text = "";
        oneVOne.gameObject.SetActive(false);
        oneVFour.gameObject.SetActive(false);
        fourVFour.gameObject.SetActive(false);
    }

    #region button clicks
    public void OnPlayClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Play, Watch and Completed send the running board id rather than the link id.
        BaseController.Instance.SendPlayerJoin(gameLinkMessage.runningBoardId);
    }

    public void OnCancelClick()
    {
        string source = "WarZonePopup";
        AudioObject.Instance.PlayButtonClick();
        // The duration is passed divided by 1000, so 180000 becomes 180; the source string names
        // the calling popup.
        BaseController.Instance.OnCancelClick(GameLinkID, gameLinkMessage.gameTemplate.gameSubVariation, gameLinkMessage.gameTemplate.gameType, gameLinkMessage.gameTemplate.duration / 1000L, source);
    }

    public void OnWithdrawClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnWithdrawClick(GameLinkID);
    }

    public void OnWatchClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendWatchGame(gameLinkMessage.runningBoardId);
    }

    public void OnCompletedGameClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendCompletedGameWatch(gameLinkMessage.runningBoardId);
    }
    #endregion
}
