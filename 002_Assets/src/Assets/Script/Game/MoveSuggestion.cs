/*
 * Shows one chess move line in a panel, with white and black moves in two columns. The line can
 * come from a team chat suggestion with voting, a submitted puzzle variation, a submitted course
 * answer, a bare variation or a discussion chat. Each SetData entry and SetVariationData first
 * calls clearAll, because the panel is reused and must drop the controls and references from its
 * last use. Each entry then splits space-separated names and notations into lists and fills the
 * columns through ViewUtils. It sizes the panel from the measured text height plus
 * BARE_PANEL_HEIGHT. The play, pause and stop controls drive Board.Instance's move-list playback
 * from those lists.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class MoveSuggestion : MonoBehaviour {

    [SerializeField] private Text senderName, whiteMoves, blackMoves, fullText, voteCount;
    [SerializeField] private Toggle voteButton;
    [SerializeField] private Toggle playButton;
    [SerializeField] private Button stopButton, infoButton;
    [SerializeField] private Image playImage, pauseImage;
    /// <summary>
    /// These two markers show whether the variation's isValid is true or false.
    /// </summary>
    [SerializeField] private GameObject validVariation, invalidVariation;
    /// <summary>
    /// Images that ViewUtils.PrepareBoard fills for a board snapshot. clearAll loops over this list
    /// without a null check, so it must be assigned.
    /// </summary>
    [SerializeField] private List<Image> pawnList;
    [SerializeField] private GameObject boardView;
    /// <summary>
    /// Passed to the participants views in ShowInfo. Only the puzzle and course paths set it; the
    /// GameChat and discussion entries leave the previous value.
    /// </summary>
    private bool isWhiteMove = true;
    /// <summary>
    /// Despite the constant-style name, this is mutable. SetVariationData overrides it, and
    /// clearAll puts it back to 55.
    /// </summary>
    private int BARE_PANEL_HEIGHT = 55;
    /// <summary>
    /// isResume becomes true once playback has started, so the next play resumes instead of
    /// restarting. autoVoteChange is raised while code sets the vote toggle, so OnVoteClicked sends
    /// nothing.
    /// </summary>
    private bool isResume, autoVoteChange;
    private GameChat suggestionChat;
    private SubmittedPuzzleVariation submittedVariation;
    private SubmittedCourseAnswer submittedAnswer;
    private CourseAnswerVariation courseAnswer;
    private List<string> moveNames, moveNotations;
    private MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;
    /// <summary>
    /// False for course answers shown as plain text; play and stop then stay hidden.
    /// </summary>
    private bool showPlayButtons = true;

    /// <summary>
    /// The toggle is cleared with autoVoteChange raised, so a value-change handler such as
    /// OnVoteClicked ignores it.
    /// </summary>
    private void Awake() {
        if (voteButton != null) {
            autoVoteChange = true;
            voteButton.isOn = false;
            autoVoteChange = false;
        }
        if (boardView != null) {
            boardView.SetActive(false);
        }
        if (stopButton != null) {
            stopButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Team chat suggestion entry. suggestionChat must be set before RefreshVote, which reads its
    /// voted players.
    /// </summary>
    public void SetData(GameChat suggestion) {
        clearAll();

        suggestionChat = suggestion;
        questionType = MessageDataConstants.CourseQuestionType.None;
        showPlayButtons = true;
        playButton?.gameObject.SetActive(true);
        boardView.SetActive(false);

        senderName.text = suggestionChat.chatOwner.name;
        RefreshVote();

        validVariation.SetActive(false);
        invalidVariation.SetActive(false);

        // Split(' ') keeps empty entries, unlike the course-answer paths that pass
        // RemoveEmptyEntries.
        moveNames = new List<string>(suggestionChat.moveNames.Split(' '));
        moveNotations = new List<string>(suggestionChat.moveNotations.Split(' '));

        ViewUtils.SetWhiteAndBlackMoves(moveNotations, suggestion.isWhiteMove, suggestion.startingMoveNumber, whiteMoves, blackMoves, Board.Instance.MoveSingleSideChessmen);

        // Grows the panel to fit the move text. For example, a preferred height of 40 gives 40 +
        // 55 = 95.
        RectTransform me = (RectTransform)transform;
        Vector2 panelSize = me.sizeDelta;
        panelSize.y = whiteMoves.preferredHeight + BARE_PANEL_HEIGHT;
        me.sizeDelta = panelSize;

        bool canVote = suggestion.canVote;
        voteButton.gameObject.SetActive(canVote);
        voteCount.gameObject.SetActive(canVote);
        infoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps the submission so ShowInfo can open the puzzle participants view for it.
    /// </summary>
    public void SetData(SubmittedPuzzleVariation submitted, bool isWhiteMove, bool showInfoButton = true) {
        clearAll();
        submittedVariation = submitted;
        setPuzzleVariation(submitted.variation, isWhiteMove, MessageDataConstants.CourseQuestionType.None, showInfoButton);
    }

    /// <summary>
    /// Keeps the submission so ShowInfo can open the course participants view for it.
    /// </summary>
    public void SetData(SubmittedCourseAnswer submitted, bool isWhiteMove, bool showInfoButton = true) {
        clearAll();
        submittedAnswer = submitted;
        setCourseAnswer(submitted.answer, isWhiteMove, showInfoButton);
    }

    /// <summary>
    /// Dispatches on the runtime type. Any other BasePuzzleVariation subtype leaves the panel
    /// cleared and empty. The height override must follow clearAll, which would otherwise reset it
    /// to 55.
    /// </summary>
    public void SetVariationData<T>(T variation, bool isWhiteMove, bool showInfoButton = true, MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None, int barePanelHeight = 55) where T : BasePuzzleVariation {
        clearAll();
        BARE_PANEL_HEIGHT = barePanelHeight;

        if (variation is PuzzleVariation) {
            setPuzzleVariation(variation, isWhiteMove, questionType, showInfoButton);
        } else if(variation is CourseAnswerVariation) {
            setCourseAnswer(variation, isWhiteMove, showInfoButton, questionType);
        }
    }

    /// <summary>
    /// The field questionType is forced to None here. The parameter only decides the single-side
    /// flag given to SetWhiteAndBlackMoves.
    /// </summary>
    private void setPuzzleVariation(BasePuzzleVariation puzzleVariation, bool isWhiteMove, 
        MessageDataConstants.CourseQuestionType questionType, bool showInfoButton = true) {

        this.questionType = MessageDataConstants.CourseQuestionType.None;
        showPlayButtons = true;
        playButton?.gameObject.SetActive(true);
        boardView.SetActive(false);

        this.isWhiteMove = isWhiteMove;
        moveNames = new List<string>(puzzleVariation.moveNames.Split(' '));
        moveNotations = new List<string>(puzzleVariation.moveNotations.Split(' '));

        validVariation.SetActive(puzzleVariation.isValid);
        invalidVariation.SetActive(!puzzleVariation.isValid);

        // 0 or 1 goes where the GameChat path passes startingMoveNumber, chosen by whose move
        // starts the line.
        ViewUtils.SetWhiteAndBlackMoves(moveNotations, this.isWhiteMove, this.isWhiteMove ? 0 : 1, 
            whiteMoves, blackMoves, questionType == MessageDataConstants.CourseQuestionType.MoveSingleSide);

        RectTransform me = (RectTransform)transform;
        Vector2 panelSize = me.sizeDelta;
        panelSize.y = whiteMoves.preferredHeight + BARE_PANEL_HEIGHT;
        me.sizeDelta = panelSize;

        // The whole vote and info group depends only on voteButton, so a prefab with voteButton
        // also needs voteCount and infoButton.
        if (voteButton != null) {
            voteButton.gameObject.SetActive(false);
            voteCount.gameObject.SetActive(false);
            infoButton.gameObject.SetActive(showInfoButton);
        }
    }

    /// <summary>
    /// The cast accepts only a CourseAnswerVariation; any other subtype throws
    /// InvalidCastException.
    /// </summary>
    private void setCourseAnswer(BasePuzzleVariation baseVariation, bool isWhiteMove, bool showInfoButton = true, MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None) {
        boardView.SetActive(false);

        courseAnswer = (CourseAnswerVariation)baseVariation;

        if (validVariation != null) {
            validVariation.SetActive(courseAnswer.isValid);
            invalidVariation.SetActive(!courseAnswer.isValid);
        }
        if (voteButton != null) {
            voteButton.gameObject.SetActive(false);
            voteCount.gameObject.SetActive(false);
            infoButton.gameObject.SetActive(showInfoButton);
            playButton.gameObject.SetActive(false);
        }

        // When the caller passes None, the type comes from GameTableController's current course
        // question, cast from its numeric type.
        this.questionType = questionType == MessageDataConstants.CourseQuestionType.None ?
            (MessageDataConstants.CourseQuestionType)GameTableController.Instance.CourseQuestion.questionItem.type : questionType;

        showPlayButtons = false; // Default when writing answer

        // Text-only types write into fullText and size the panel by it. Types without a case leave
        // fullText empty, showPlayButtons false and the height as it was.
        switch (this.questionType) {
            case MessageDataConstants.CourseQuestionType.YesNo:
            case MessageDataConstants.CourseQuestionType.MultipleChoice:
            case MessageDataConstants.CourseQuestionType.WriteNotation:
            case MessageDataConstants.CourseQuestionType.MarkOnBoard:
                fullText.text = courseAnswer.moveNames + "\n";
                ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
                break;
            case MessageDataConstants.CourseQuestionType.IdentifyChessmen:
                fullText.text = "Name : " + courseAnswer.moveNames + "\n";
                // An empty or null notation, or exactly "P", is shown as "-". For example,
                // moveNotations "P" gives "Notation : -".
                fullText.text += "Notation : " + (courseAnswer.moveNotations != null && courseAnswer.moveNotations.Length > 0 && !"P".Equals(courseAnswer.moveNotations) ?
                    courseAnswer.moveNotations : "-") + "\n";
                fullText.text += "Value : " + courseAnswer.variationName + "\n";
                ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
                break;
            case MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen:
                // For this type, moveNames holds the white line and moveNotations the black line.
                fullText.text = "White : " + courseAnswer.moveNames + "\n";
                fullText.text += "Black : " + courseAnswer.moveNotations + "\n";
                ViewUtils.SetHeight(transform, fullText.preferredHeight + BARE_PANEL_HEIGHT);
                break;
            case MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves:
                // A "/" in moveNames makes the answer a board layout drawn through pawnList. The
                // height is the board's height plus 15 plus the base, for example 300 + 15 + 55 =
                // 370. Without a "/", the answer is a move list that can be played.
                if (courseAnswer.moveNames.Contains("/")) {
                    boardView.SetActive(true);
                    ViewUtils.PrepareBoard(pawnList, courseAnswer.moveNames);
                    ViewUtils.SetHeight(transform, ((RectTransform)boardView.transform).sizeDelta.y + 15f + BARE_PANEL_HEIGHT);
                } else {
                    showPlayButtons = true;
                    this.isWhiteMove = isWhiteMove;
                    // RemoveEmptyEntries drops gaps, so repeated separators create no empty moves
                    // for playback.
                    moveNames = new List<string>(courseAnswer.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));
                    moveNotations = new List<string>(courseAnswer.moveNotations.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));

                    ViewUtils.SetWhiteAndBlackMoves(moveNotations, this.isWhiteMove, this.isWhiteMove ? 0 : 1,
                        whiteMoves, blackMoves, false);

                    ViewUtils.SetHeight(transform, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);
                    if (validVariation != null) {
                        validVariation.SetActive(false);
                        invalidVariation.SetActive(false);
                    }
                    if (voteButton != null) {
                        voteButton.gameObject.SetActive(false);
                        voteCount.gameObject.SetActive(false);
                        infoButton.gameObject.SetActive(false);
                    }
                }
                break;
            case MessageDataConstants.CourseQuestionType.MoveSingleSide:
            case MessageDataConstants.CourseQuestionType.Puzzle:
                showPlayButtons = true;
                this.isWhiteMove = isWhiteMove;
                moveNames = new List<string>(courseAnswer.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));
                moveNotations = new List<string>(courseAnswer.moveNotations.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries));

                ViewUtils.SetWhiteAndBlackMoves(moveNotations, this.isWhiteMove, this.isWhiteMove ? 0 : 1, 
                    whiteMoves, blackMoves, this.questionType == MessageDataConstants.CourseQuestionType.MoveSingleSide);

                ViewUtils.SetHeight(transform, whiteMoves.preferredHeight + BARE_PANEL_HEIGHT);
                break;
        }

        // Play matches showPlayButtons. Stop stays hidden until playMove starts playback.
        if (playButton != null) {
            playButton.gameObject.SetActive(showPlayButtons);
            stopButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only PuzzleChat and CourseChat fill the move lists. suggestionChat stays null after
    /// clearAll, so ChatID is -1 and vote clicks are ignored for these entries.
    /// </summary>
    public void SetData(BaseDiscussionChat suggestion, bool isWhiteMove) {
        clearAll();
        senderName.gameObject.SetActive(true);

        questionType = MessageDataConstants.CourseQuestionType.None;
        showPlayButtons = true;
        playButton?.gameObject.SetActive(true);

        if (suggestion is PuzzleChat) {
            PuzzleChat chat = (PuzzleChat)suggestion;
            senderName.text = chat.chatOwner.name;
            moveNames = new List<string>(chat.variation.moveNames.Split(' '));
            moveNotations = new List<string>(chat.variation.moveNotations.Split(' '));
        } else if (suggestion is CourseChat) {
            CourseChat chat = (CourseChat)suggestion;
            senderName.text = chat.chatOwner.name;
            moveNames = new List<string>(chat.variation.moveNames.Split(' '));
            moveNotations = new List<string>(chat.variation.moveNotations.Split(' '));
        }

        boardView.SetActive(false);
        validVariation.SetActive(false);
        invalidVariation.SetActive(false);

        ViewUtils.SetWhiteAndBlackMoves(moveNotations, isWhiteMove, isWhiteMove ? 0 : 1, whiteMoves, blackMoves, false);

        RectTransform me = (RectTransform)transform;
        Vector2 panelSize = me.sizeDelta;
        panelSize.y = whiteMoves.preferredHeight + BARE_PANEL_HEIGHT;
        me.sizeDelta = panelSize;

        voteButton.gameObject.SetActive(false);
        voteCount.gameObject.SetActive(false);
    }

    /// <summary>
    /// -1 whenever the panel is not showing a GameChat suggestion.
    /// </summary>
    public long ChatID {
        get {
            return suggestionChat != null ? suggestionChat.chatId : -1;
        }
    }

    public void DisableSuggestion() {
        voteButton.interactable = false;
        playButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Skips calls made while code sets the toggle and panels that are not showing a chat
    /// suggestion.
    /// </summary>
    public void OnVoteClicked(bool vote) {
        if(!autoVoteChange && suggestionChat != null) {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.SendVoteRequest(suggestionChat.chatId, vote);
        }
    }

    /// <summary>
    /// Replaces the stored voters with the server's list, then redraws the toggle and count.
    /// </summary>
    public void OnVoteResponse(ChatVoteResponse voteResponse) {
        suggestionChat.votedPlayers = voteResponse.votedPlayers;
        RefreshVote();
    }

    /// <summary>
    /// The toggle turns on if the local player's id is among the voters. The label shows voters
    /// over team strength, for example 2 voters in a team of 4 gives "2/4".
    /// </summary>
    public void RefreshVote() {
        autoVoteChange = true;
        voteButton.isOn = false;
        int count = suggestionChat.votedPlayers.Count;
        for (int index = 0; index < count; index++) {
            if (suggestionChat.votedPlayers[index] == PlayerInfo.Instance.playerId) {
                voteButton.isOn = true;
                break;
            }
        }
        voteCount.text = count + "/" + GameTableController.Instance.MyTeamStrength;
        autoVoteChange = false;
    }

    /// <summary>
    /// Does nothing unless the info button is visible. A submitted variation is checked before a
    /// submitted answer. Auto playback is stopped before a participants view opens.
    /// </summary>
    public void ShowInfo() {
        if (infoButton.gameObject.activeSelf) {
            AudioObject.Instance.PlayButtonClick();

            if (submittedVariation != null) {
                AudioObject.Instance.PlayButtonClick();
                TeamGameChat.Instance.AutoStopMovePlay();
                TeamGameChat.Instance.ShowPuzzleParticipantsView(submittedVariation, isWhiteMove);
            } else if(submittedAnswer != null) {
                AudioObject.Instance.PlayButtonClick();
                TeamGameChat.Instance.AutoStopMovePlay();
                TeamGameChat.Instance.ShowCourseParticipantsView(submittedAnswer, isWhiteMove);
            }
        }
    }

    public void OnStopClicked() {
        AudioObject.Instance.PlayButtonClick();
        StopMovePlay();
    }

    /// <summary>
    /// Clearing isResume makes the next play start again from the first move. playMove(false)
    /// pauses and swaps the icons back. The three-argument call then redraws the full notation,
    /// because playback had emptied the columns and appended to them. For text-only answers it only
    /// hides the buttons.
    /// </summary>
    public void StopMovePlay() {
        if (showPlayButtons) {
            isResume = false;
            playMove(false);
            ViewUtils.SetWhiteAndBlackMoves(moveNotations, whiteMoves, blackMoves);
            Board.Instance.StopMoveList();
        } else {
            playButton.gameObject.SetActive(false);
            stopButton.gameObject.SetActive(false);
        }
    }

    public void OnPlayClicked(bool play) {
        AudioObject.Instance.PlayButtonClick();
        playMove(play);
    }

    /// <summary>
    /// A guard for panels without playback: it hides play and stop instead.
    /// </summary>
    private void playMove(bool play) {
        if (!showPlayButtons) {
            playButton.gameObject.SetActive(false);
            stopButton.gameObject.SetActive(false);
            return;
        }
        // The icon shows the action a click will take next, and stop is visible only while
        // playing.
        playImage.gameObject.SetActive(!play);
        pauseImage.gameObject.SetActive(play);
        stopButton.gameObject.SetActive(play);
        if (play) {
            if (isResume) {
                Board.Instance.ResumeMoveList();
            } else {
                // First play empties the columns. The callback then appends each white and black
                // notation as the board plays it, so the columns grow with the moves.
                whiteMoves.text = "";
                blackMoves.text = "";

                Board.Instance.PlayMoveList(moveNames, moveNotations,
                    delegate (string whiteNotation, string blackNotation) {
                        whiteMoves.text += whiteNotation;
                        blackMoves.text += blackNotation;
                    });
                isResume = true;
            }
        } else {
            Board.Instance.PauseMoveList();
        }
    }

    /// <summary>
    /// Reads courseAnswer, so it works only after a course answer has been shown; clearAll sets
    /// courseAnswer to null.
    /// </summary>
    public void OnBoardViewClick() {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.setupBoard(courseAnswer.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true, true);
    }

    /// <summary>
    /// The null checks let prefab variants without some of these components reuse this method.
    /// moveNames, moveNotations, isResume and isWhiteMove are not reset here.
    /// </summary>
    private void clearAll() {
        BARE_PANEL_HEIGHT = 55;
        suggestionChat = null;
        submittedVariation = null;
        submittedAnswer = null;
        courseAnswer = null;
        if (senderName != null) {
            senderName.text = "";
        }
        if (whiteMoves != null) {
            whiteMoves.text = "";
            blackMoves.text = "";
        }
        if (fullText != null) {
            fullText.text = "";
        }
        if (voteButton != null) {
            voteCount.text = "";
        }

        voteButton?.gameObject.SetActive(false);
        playButton?.gameObject.SetActive(false);
        stopButton?.gameObject.SetActive(false);
        infoButton?.gameObject.SetActive(false);
        playImage?.gameObject.SetActive(true);

        if (validVariation != null) {
            validVariation.SetActive(false);
            invalidVariation.SetActive(false);
        }
        boardView?.SetActive(false);
        foreach(var pawn in pawnList) {
            pawn.gameObject.SetActive(false);
        }
    }
}
