/*
 * Records a line of moves as a list of string pairs, white then black, and shows their notation.
 * It can replay them on the Board, delete the last half-move, or post them as a suggestion.
 * RecordMove keeps a reference to the caller's list, so the Clear and RemoveAt calls here change
 * that list too. isResume records whether playback has started, so the play toggle resumes it
 * rather than restarting.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonLib;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class MoveRecorder : MonoBehaviour {

    [SerializeField] private Text whiteNotationText, blackNotationText;
    [SerializeField] private Toggle playButton;
    [SerializeField] private Image playImage, pauseImage;
    [SerializeField] private GameObject stopButton;
    [SerializeField] private Text postButtonText;
    private List<string[]> moveList;
    private bool isResume;

    private void Start() {
        if (GameTableController.Instance.IsPuzzleView) {
            postButtonText.text = "Post Variation";
        }
    }

    public void RecordMove(List<string[]> recordList) {
        gameObject.SetActive(true);
        if (GameBottomBar.Instance != null) {
            GameBottomBar.Instance.CloseBar(true);
        }
        moveList = recordList;
        // Index 1 of the notation result feeds the display text; OnStopClick replays the moves in
        // index 0.
        ViewUtils.SetWhiteAndBlackMoves(Utilities.GetMoveNameNotations(moveList)[1], whiteNotationText, blackNotationText);
    }

    public void OnPlayClick(bool play) {
        playImage.gameObject.SetActive(!play);
        pauseImage.gameObject.SetActive(play);
        stopButton.SetActive(play);
        if (play) {
            // After the first play, later plays only resume, until Stop resets isResume.
            if (isResume) {
                Board.Instance.ResumeMoveList();
            } else {
                whiteNotationText.text = "";
                blackNotationText.text = "";
                var notations = Utilities.GetMoveNameNotations(moveList);

                // The callback adds each move's notation to the text as the Board plays it.
                Board.Instance.PlayMoveList(notations[0], notations[1],
                    delegate (string whiteNotation, string blackNotation) {
                        whiteNotationText.text += whiteNotation;
                        blackNotationText.text += blackNotation;
                    });
                isResume = true;
            }
        } else {
            Board.Instance.PauseMoveList();
        }
    }

    public void OnStopClick() {
        isResume = false;
        playButton.isOn = false;
        OnPlayClick(false);
        // The notations are built before moveList is cleared, so the loop below still has every
        // move to replay from the empty board.
        var notations = Utilities.GetMoveNameNotations(moveList);
        ViewUtils.SetWhiteAndBlackMoves(notations[1], whiteNotationText, blackNotationText);
        Board.Instance.StopMoveList();
        moveList.Clear();
        Board.Instance.setupBoard(new string[0], true, true);
        Board.Instance.IsRecording = true;
        var whiteMoves = notations[0];
        int totalMoves = whiteMoves.Count;
        for (int index = 0; index < totalMoves; index++) {
            // Only the last replayed move gets true for the third argument.
            Board.Instance.makeMovePawnRequest(whiteMoves[index], false, index == totalMoves - 1, true);
        }
    }

    public void OnDeleteClick() {
        OnStopClick();

        int count = moveList.Count;
        string[] move = moveList[count - 1];
        string[] setMoveNotation = new string[0];
        // If the last entry has a black move, only that half is dropped and the board is set from
        // the white move's fields. If the white slot is the "..." placeholder, the whole entry
        // goes. Otherwise the entry is removed and the board is set from the previous entry's
        // black move, or the start position if none is left.
        if (move[1] != null) {
            move[1] = null;

            if ("...".Equals(move[0])) {
                // Non playable move
                moveList.RemoveAt(count - 1);
            } else {
                setMoveNotation = move[0].Split(' ');
            }
        } else {
            if (count > 1) {
                setMoveNotation = moveList[count - 2][1].Split(' ');
            }
            moveList.RemoveAt(count - 1);
        }
        setupBoard(setMoveNotation);
    }

    public void OnCloseClick() {
        if (gameObject.activeSelf) {
            // A hidden play image means playback is running, so it is stopped before the list is
            // cleared.
            if (!playImage.gameObject.activeSelf) {
                OnStopClick();
            }
            moveList.Clear();
            setupBoard(new string[0]);
        }
    }

    private void setupBoard(string[] newBoard) {
        Board.Instance.setupBoard(newBoard, true, true);
        RecordMove(moveList);
        // The recorder hides itself once no moves are left.
        if (moveList.Count <= 0) {
            gameObject.SetActive(false);
        }
    }

    public void OnPostClick() {
        string moveNames = "";
        string moveNotations = "";
        int count = moveList.Count;
        for (int index = 0; index < count; index++) {
            // Each move string splits on spaces; field 7 gives the name and field 6 the notation.
            // A leading "..." placeholder and a missing final black move are skipped. For example,
            // entries [w1, b1] and [w2, null] post three names.
            if (index == 0 && "...".Equals(moveList[0][0])) {
                // No need to process this move
            } else {
                var moves = moveList[index][0].Split(' ');
                moveNames += "" + moves[7] + " ";
                moveNotations += "" + moves[6] + " ";
            }
            if(index == count - 1 && moveList[index][1] == null) {
                // No need to process this move
            } else {
                var moves = moveList[index][1].Split(' ');
                moveNames += "" + moves[7] + " ";
                moveNotations += "" + moves[6] + " ";
            }
        }
        // Removes the trailing space left by the loop.
        if(moveNames.Length > 0) {
            moveNames = moveNames.Substring(0, moveNames.Length - 1);
        }
        if (moveNotations.Length > 0) {
            moveNotations = moveNotations.Substring(0, moveNotations.Length - 1);
        }
        bool isWhiteMove = "w".Equals(Board.Instance.NextMoveColor);
        int startingMoveNumber = Board.Instance.MoveCount;
        GameTableController.Instance.SendMoveSuggestion(0, moveNames, moveNotations, startingMoveNumber, isWhiteMove);
        // Closing clears moveList and the board after the suggestion is sent.
        OnCloseClick();
    }
}
