/*
 * Fills and drives one puzzle card in a list. SetPuzzleLink copies a PuzzleLink message into the
 * text fields, stacks the text rows, starts the expiry countdown and picks the button label and
 * layout from the puzzle status. When the countdown ends for a puzzle not yet in Discussion, the
 * card moves it to Discussion, stores it through SQLConnection and rebuilds itself. ShrinkMe and
 * ExpandMe tween the inner panel's scale, and Update makes the card's own RectTransform follow
 * that scale so the surrounding layout closes or opens with it. OnButtonClick sends a solve
 * request or a discussion request depending on the status.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;

public class PuzzleLinkPrefab : MonoBehaviour
{
    /// <summary>
    /// True only when a message is set and its puzzle has an institution id above zero.
    /// </summary>
    public bool isAcademicPuzzle => puzzleLinkMessage != null && puzzleLinkMessage.puzzle.institutionId > 0;
    /// <summary>
    /// Returns 0 until SetPuzzleLink has stored a message.
    /// </summary>
    public long PuzzleID => (puzzleLinkMessage == null) ? 0 : puzzleLinkMessage.puzzle.puzzleId;
    /// <summary>
    /// Y positions for up to four stacked text rows, top to bottom; SetPuzzleLink hands them out in
    /// order and skips one slot when moves are hidden.
    /// </summary>
    private readonly int [] TEXT_POS_4 = new int [] { 50, 5, -25, -55 };
    [SerializeField] private Text puzzleNumberText;
    [SerializeField] private Text difficultyText;
    [SerializeField] private Text toPlayText;
    [SerializeField] private Text result1Text;
    [SerializeField] private Text result2Text;
    [SerializeField] private Text movesText;
    [SerializeField] private Text participantsCountText;
    [SerializeField] private Text expiresInText;
    [SerializeField] private CountDownTimer expiryTimeText;
    [SerializeField] private Button solveButton;
    [SerializeField] private Text solveButtonText;
    [SerializeField] private CountDownTimer timeElapsed;
    [SerializeField] private GameObject innerPanel;
    [SerializeField] private Image academyIcon;
    [SerializeField] private Image globalIcon;
    [SerializeField] private Image academyBG;
    [SerializeField] private Image globalBG;
    [SerializeField] private Transform profilesHolder;

    // private animation data
    private Vector2 panelSize;
    /// <summary>
    /// Created on the first SetPuzzleLink and reused on later calls, so rebuilding the card adds no
    /// second profile view.
    /// </summary>
    private PlayerViewNonGame puzzleOwner;
    private PuzzleLink puzzleLinkMessage;
    /// <summary>
    /// Set while a scale tween runs; Update resizes the card only while it is true.
    /// </summary>
    private bool isAnimating;
    public void SetPuzzleLink(PuzzleLink puzzleLinkMessage, bool animateShrink = false)
    {
        this.puzzleLinkMessage = puzzleLinkMessage;
        // Full card size, restored by ExpandMe and Update after a shrink or grow.
        panelSize = GetComponent<RectTransform>().sizeDelta;
        puzzleNumberText.text = "Puzzle : " + this.puzzleLinkMessage.puzzle.puzzleId;
        result2Text.gameObject.SetActive(false);
        int positionIndex = 0;
        ViewUtils.SetYPos(difficultyText.transform, TEXT_POS_4[positionIndex++]);
        // With moves (moveCount above zero) difficulty, side to play, result and moves get 50, 5,
        // -25 and -55; without, the 5 slot is skipped, so side to play and result sit at -25 and
        // -55 and the moves row is hidden.
        bool moveTracking = puzzleLinkMessage.puzzle.moveCount > 0;
        if (!moveTracking)
        {
            ++positionIndex;
            movesText.gameObject.SetActive(false);
        }
        ViewUtils.SetYPos(toPlayText.transform, TEXT_POS_4[positionIndex++]);
        ViewUtils.SetYPos(result1Text.transform, TEXT_POS_4[positionIndex++]);
        if (moveTracking)
        {
            ViewUtils.SetYPos(movesText.transform, TEXT_POS_4[positionIndex]);
            movesText.gameObject.SetActive(true);
            movesText.text = "in " + this.puzzleLinkMessage.puzzle.moveCount + " Moves";
        }
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        // Difficulty and result are 1-based values indexing the ABFeatures string arrays, so
        // difficulty 1 reads element 0.
        difficultyText.text = abFeatures.puzzleDifficultyLevel[(int)this.puzzleLinkMessage.puzzle.difficulty - 1];
        toPlayText.text = ((this.puzzleLinkMessage.puzzle.isWhiteToPlay ? "White" : "Black") + " to Play");
        result1Text.text = "and " + abFeatures.puzzleResult[(int)this.puzzleLinkMessage.puzzle.result - 1];
        // Milliseconds since GameData.PuzzleReceivedTime; subtracting them from expiryTime gives
        // the time left now. For example, expiryTime 60000 with 15000 ms elapsed starts the
        // countdown at 45000.
        var timeCounted = (System.DateTime.Now.Subtract(GameData.Instance.PuzzleReceivedTime).Ticks) / System.TimeSpan.TicksPerMillisecond;
        expiryTimeText.CountdownTimeInMilli = puzzleLinkMessage.expiryTime - timeCounted;
        expiryTimeText.StartCountdown();
        ViewUtils.SetYPos(solveButtonText.transform, 1.5f);
        timeElapsed.gameObject.SetActive(false);
        // These defaults give the Open layout; each status case below overrides the button label,
        // the button and count row positions, and whether the expiry timer shows.
        bool normalCountdown = true;
        string participantCount = "Solving ";
        int buttonYPos = 10;
        int countYPos = 65;
        bool isCountdown = true;
        switch ((MessageDataConstants.PuzzleStatus)puzzleLinkMessage.status)
        {
            case MessageDataConstants.PuzzleStatus.Open:
                solveButtonText.text = "Solve";
                break;

            case MessageDataConstants.PuzzleStatus.Solving:
                solveButtonText.text = "Continue";
                // The count-up starts from the message's elapsed time plus the local time since
                // receipt, and ends at that elapsed time plus expiryTime.
                timeElapsed.CountUpTimeInMilli = puzzleLinkMessage.timeElapsed + (long)timeCounted;
                timeElapsed.CountUpEndTime = puzzleLinkMessage.timeElapsed + puzzleLinkMessage.expiryTime;
                timeElapsed.StartCountdown();
                ViewUtils.SetYPos(solveButtonText.transform, 17);
                timeElapsed.gameObject.SetActive(true);
                break;

            case MessageDataConstants.PuzzleStatus.Solved:
                solveButtonText.text = "Discuss";
                buttonYPos = -20;
                countYPos = 45;
                isCountdown = false;
                break;

            // Discussion reports solved participants and registers no expiry callback.
            case MessageDataConstants.PuzzleStatus.Discussion:
                solveButtonText.text = "Discuss";
                participantCount = "Solved ";
                normalCountdown = false;
                buttonYPos = -20;
                countYPos = 45;
                isCountdown = false;
                break;
        }

        if (normalCountdown)
        {
            // The status check makes this do nothing once the puzzle is in Discussion. Otherwise
            // it stores the completed puzzle and calls SetPuzzleLink again so the card redraws
            // with the Discussion layout.
            expiryTimeText.SetCallback(() =>
            {
                if (this.puzzleLinkMessage.status < (int)MessageDataConstants.PuzzleStatus.Discussion)
                {
                    this.puzzleLinkMessage.status = (int)MessageDataConstants.PuzzleStatus.Discussion;
                    SQLConnection.Instance.InsertCompletedPuzzle(this.puzzleLinkMessage);
                    SetPuzzleLink(this.puzzleLinkMessage, true);
                }
            });
        }

        if (puzzleOwner == null)
        {
            puzzleOwner = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame>(profilesHolder, true);
        }

        participantsCountText.text = participantCount + puzzleLinkMessage.solvingParticipants + "/" + puzzleLinkMessage.totalParticipants;
        puzzleOwner.SetPlayerData(this.puzzleLinkMessage.puzzle.owner, "", false, false);
        ViewUtils.SetWidth(puzzleOwner.transform, 200);
        // Solved and Discussion hide the expiry label and its timer.
        expiresInText.gameObject.SetActive(isCountdown);
        expiryTimeText.gameObject.SetActive(isCountdown);
        ViewUtils.SetYPos(solveButton.transform, buttonYPos);
        ViewUtils.SetYPos(participantsCountText.transform, countYPos);
    }

	public void ShrinkMe(bool animate)
	{
        if (animate)
        {
            isAnimating = true;
            // Scales the inner panel to zero over 0.3 s while Update shrinks the card's size with
            // it, then deactivates the card.
            innerPanel.transform.DOScale(0, 0.3f).OnComplete(() =>
            {
                isAnimating = false;
                gameObject.SetActive(false);
            });
        }
        else
        {
            isAnimating = false;
            gameObject.SetActive(false);
        }
	}

	public void ExpandMe(bool animate)
	{
        // Does nothing until SetPuzzleLink has stored a message.
        if (puzzleLinkMessage != null)
        {
            if (animate)
            {
                isAnimating = true;
                // An animated expand starts from zero size and scale, and Update grows the size as
                // the scale rises.
                GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
                innerPanel.transform.localScale = new Vector3(0, 0);
                innerPanel.transform.DOScale(1, 0.3f).OnComplete(() =>
                {
                    isAnimating = false;
                });
            }
            else
            {
                isAnimating = false;
                GetComponent<RectTransform>().sizeDelta = panelSize;
                innerPanel.transform.localScale = new Vector3(1, 1);
            }

            gameObject.SetActive(true);
        }
    }

    private void Update()
    {
        if (isAnimating)
        {
            Vector3 localScale = innerPanel.transform.localScale;
            // Size follows the panel scale per axis, e.g. scale 0.5 on a 400 by 300 panel gives
            // 200 by 150; above 0.99 it snaps to panelSize and stops tracking.
            if (localScale.x > 0.99)
            {
                isAnimating = false;
                GetComponent<RectTransform>().sizeDelta = panelSize;
            }
            else
            {
                GetComponent<RectTransform>().sizeDelta = new Vector2(localScale.x * panelSize.x, localScale.y * panelSize.y);
            }
        }
    }

    public void OnButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Statuses numerically below Solved (Open and Solving) ask the server to start or resume
        // solving and log the click; Solved and Discussion request the discussion instead.
        if (puzzleLinkMessage.status < (int)MessageDataConstants.PuzzleStatus.Solved)
        {
            SolvePuzzleRequest solvePuzzleRequest = new SolvePuzzleRequest
            {
                puzzleId = PuzzleID
            };
            MessageHandler.Instance.SendMessage(solvePuzzleRequest, true);
            TrackingUtility.Instance.LogEvent("ClickedSolvePuzzle", "Lobby", "PuzzlePopup", PuzzleID.ToString(), puzzleLinkMessage.solvingParticipants.ToString(), puzzleLinkMessage.totalParticipants.ToString());
        }
        else if (puzzleLinkMessage.status <= (int)MessageDataConstants.PuzzleStatus.Discussion)
        {
            BaseController.Instance.SendPuzzleDiscussRequest(PuzzleID);
        }
    }
}
