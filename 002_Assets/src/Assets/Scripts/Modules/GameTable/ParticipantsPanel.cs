/*
 * Shows a panel that slides in and lists the players who submitted a puzzle variation or a course
 * answer, next to a move suggestion for that submission. Each update looks up the submitting ids
 * in GameTableController's Participants dictionary, orders the players, hands the submission to
 * MoveSuggestion, and then fills the rows over several frames in a coroutine while the panel
 * tweens from x = myWidth to 0. Row views are pooled in playerList, which starts with the
 * serialized template and grows when needed. SetSize should run before any update, because myWidth
 * is the off-screen offset used for sliding in and out; if it is still 0 the panel does not move.
 */
using UnityEngine;
using Messages;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class ParticipantsPanel : MonoBehaviour {
    [SerializeField] private MoveSuggestion moveSuggestion;
    [SerializeField] private Transform listHolder;
    [SerializeField] private ParticipantView participantView;
    /// <summary>
    /// Pool of row views. Index 0 is the serialized template that Awake adds, so the template
    /// itself becomes the first row.
    /// </summary>
    private List<ParticipantView> playerList = new List<ParticipantView>();
    private float myWidth;
    private bool isWhiteToPlay = true;
    /// <summary>
    /// Cached by UpdateCourseParticipants so RefreshCourseParticipants can rebuild the list when
    /// the batch changes. It is null until then, so calling Refresh first would fail on
    /// courseAnswer.submittedPlayers.
    /// </summary>
    private SubmittedCourseAnswer courseAnswer;
    private PuzzleRatingCalculation ratingCalculation;
    private void Awake() {
        playerList.Add(participantView);
        hideMe();
    }
    public void SetSize(Vector2 size) {
        ViewUtils.SetSize(transform, size);
        myWidth = size.x;
    }
    public void UpdatePuzzleParticipants(SubmittedPuzzleVariation puzzleVariation, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        List<PlayerPuzzle> submittedPlayers = new List<PlayerPuzzle>();
        int total = puzzleVariation.submittedPlayers.Count;
        Dictionary<long, BasePlayer> allParticipants = GameTableController.Instance.Participants;
        for (int i = 0; i < total; i++) {
            // The dictionary indexer throws KeyNotFoundException for an id missing from
            // Participants, and the cast requires every submitter to be a PlayerPuzzle.
            submittedPlayers.Add((PlayerPuzzle)allParticipants[puzzleVariation.submittedPlayers[i]]);
        }
        // The panel is placed off-screen before it is activated, so it is never shown at a stale
        // position before the slide-in tween starts.
        ViewUtils.SetXPos(transform, myWidth);
        gameObject.SetActive(true);
        sortPlayers(submittedPlayers);
        moveSuggestion.SetData(puzzleVariation, isWhiteMove, false);
        StartCoroutine(CreatePlayerList(submittedPlayers, ratingCalculation));
        ViewUtils.SetXPos(transform, myWidth);
        transform.DOLocalMoveX(0, 0.2f);
    }
    
    public void UpdateCourseParticipants(SubmittedCourseAnswer courseAnswer, ChatGroup selectedBatch, bool isWhiteMove, PuzzleRatingCalculation ratingCalculation) {
        this.courseAnswer = courseAnswer;
        isWhiteToPlay = isWhiteMove;
        this.ratingCalculation = ratingCalculation;
        RefreshCourseParticipants(selectedBatch);
    }
    public void RefreshCourseParticipants(ChatGroup selectedBatch) {
        List<PlayerCourse> submittedPlayers = new List<PlayerCourse>();
        int total = courseAnswer.submittedPlayers.Count;
        Dictionary<long, BasePlayer> allParticipants = GameTableController.Instance.Participants;
        List<long> playersWhoCompletedCourse = null;
        // With a batch, only submitters who are members of that batch are listed. With no batch,
        // the filter is the submitter list itself, so everyone is kept. For example, submitters
        // [5, 7, 9] and batch members [7, 9, 12] give rows for 7 and 9.
        if (selectedBatch != null) {
            playersWhoCompletedCourse = new List<long>();
            List<PlayerChat> members = selectedBatch.membersList;
            foreach (BasePlayer student in members) {
                playersWhoCompletedCourse.Add(student.playerId);
            }
        }
        else {
            playersWhoCompletedCourse = courseAnswer.submittedPlayers;
        }
        for (int i = 0; i < total; i++) {
            if (playersWhoCompletedCourse.Contains(courseAnswer.submittedPlayers[i])) {
                submittedPlayers.Add((PlayerCourse)allParticipants[courseAnswer.submittedPlayers[i]]);
            }
        }
        ViewUtils.SetXPos(transform, myWidth);
        gameObject.SetActive(true);
        submittedPlayers.Sort(ViewUtils.SortSolvePlayer);
        moveSuggestion.SetData(courseAnswer, isWhiteToPlay, false);
        StartCoroutine(CreatePlayerList(submittedPlayers, ratingCalculation));
        ViewUtils.SetXPos(transform, myWidth);
        transform.DOLocalMoveX(0, 0.2f);
    }
    
    /// <summary>
    /// Pulls out the first player whose timeTaken is zero or less, sorts the rest with
    /// SortSolvePlayer, and puts that player back at the top. Only the first such player is lifted.
    /// For times [30, 0, 12, 0], the player at index 1 is removed, [30, 12, 0] is sorted, and the
    /// removed player is inserted at index 0.
    /// </summary>
    private void sortPlayers(List<PlayerPuzzle> submittedPlayers) {
        PlayerPuzzle normalSolvedPlayer = null;
        int total = submittedPlayers.Count;
        for (int i = 0; i < total; i++) {
            if (submittedPlayers[i].timeTaken <= 0) {
                normalSolvedPlayer = submittedPlayers[i];
                submittedPlayers.Remove(normalSolvedPlayer);
                i--;
                total--;
                break;
            }
        }
        submittedPlayers.Sort(ViewUtils.SortSolvePlayer);
        if (normalSolvedPlayer != null) {
            submittedPlayers.Insert(0, normalSolvedPlayer);
        }
    }
    
    /// <summary>
    /// Hides every pooled row, reuses the first min rows with one frame between each, and then
    /// instantiates extra rows for the remaining data. With 3 pooled rows and 5 players, 3 rows are
    /// reused and 2 are created. With 5 rows and 2 players, rows 2 to 4 stay hidden.
    /// </summary>
    private IEnumerator CreatePlayerList<T>(List<T> playersData, PuzzleRatingCalculation ratingCalculation) where T : BaseSolvePlayer {
        int totalData = playersData.Count;
        int totalParticipants = playerList.Count;
        int min = totalData < totalParticipants ? totalData : totalParticipants;
        for (int i = 0; i < totalParticipants; i++) {
            playerList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < min; i++) {
            yield return null;
            playerList[i].SetPlayerData(playersData[i], ratingCalculation);
            playerList[i].gameObject.SetActive(true);
        }
        for (int i = totalParticipants; i < totalData; i++) {
            yield return null;
            ParticipantView participant = Instantiate(participantView);
            // Passing false keeps local layout values, so the clone sits beside the template under
            // the same parent.
            participant.transform.SetParent(participantView.transform.parent, false);
            participant.gameObject.SetActive(true);
            participant.SetPlayerData(playersData[i], ratingCalculation);
            playerList.Add(participant);
        }
    }
    
    public void ClosePanel() {
        AudioObject.Instance.PlayButtonClick();
        // Move playback is stopped before the slide-out, so it does not keep running while the
        // panel is hidden.
        AutoStopMovePlay();
        animateClose();
    }
    public void CloseFromOutside() {
        // Closes only when the panel is at or near its open position (x below 10). A panel already
        // parked at myWidth is not animated again.
        if (transform.localPosition.x < 10) {
            animateClose();
        }
    }
    
    private void animateClose() {
        // Snaps to the open position so the tween always starts at 0 and ends at myWidth, where
        // hideMe deactivates the panel.
        ViewUtils.SetXPos(transform, 0);
        transform.DOLocalMoveX(myWidth, 0.2f).OnComplete(() => {
            hideMe();
        });
    }
    private void hideMe() {
        ViewUtils.SetXPos(transform, myWidth);
        gameObject.SetActive(false);
    }
    public void AutoStopMovePlay() {
        moveSuggestion.StopMovePlay();
    }
}
