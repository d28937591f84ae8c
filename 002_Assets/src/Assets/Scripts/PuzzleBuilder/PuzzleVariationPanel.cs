/*
 * Shows one recorded or saved move line of a puzzle as white and black notation, and lets the user
 * play, pause, stop, edit, trim, save or delete it on the shared Board. The line lives in
 * moveList, one string[] per full move with white in slot 0 and black in slot 1. A null black slot
 * means black has not replied yet, and "..." in the first white slot marks a line that starts with
 * black. The panel that is PuzzleSolver.Instance.CurrentVariation is the one being edited:
 * RecordMove, SetData and the edit path make this panel current, while saving greys it out and
 * rebuilds the space-joined name and notation strings. Stopping or editing replays the move names
 * onto Board through resetMoveNotations, with validation messages switched off during the replay.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using static Messages.MessageDataConstants;

public class PuzzleVariationPanel : MonoBehaviour
{
    [SerializeField]
    private RectTransform myDimension;
    [SerializeField]
    private Text whiteNotationText;
    [SerializeField]
    private Text blackNotationText;
    [SerializeField]
    private Toggle playButton;
    [SerializeField]
    private Image playImage;
    [SerializeField]
    private Image pauseImage;
    [SerializeField]
    private Button stopButton;
    [SerializeField]
    private Button saveButton;
    [SerializeField]
    private Button editButton;
    [SerializeField]
    private Button deleteMoveButton;
    [SerializeField]
    private Button deleteVariationButton;
    [SerializeField]
    private Text variationName;
    [SerializeField]
    private Image greyout;
    [SerializeField]
    private GameObject validAnswer;
    [SerializeField]
    private GameObject invalidAnswer;

    /// <summary>
    /// One entry per full move, [white record, black record or null]. Fields 6 and 7 of a
    /// space-split record are read as notation and name. After makeItEditable(true) this same list
    /// object is also Board's record list.
    /// </summary>
    private List<string[]> moveList;
    private int materialValue;
    /// <summary>
    /// Set by the first play press so that later presses resume instead of restarting; OnStopClick
    /// clears it.
    /// </summary>
    private bool isResume;
    /// <summary>
    /// Space-joined names and notations of the saved line, rebuilt by setMoveNameNotationList and
    /// set straight from server data in SetData.
    /// </summary>
    private string moveNameList = "", moveNotationList = "";

    /// <summary>
    /// In a board view RecordMove hides edit, save and variation delete, and delete-move stays
    /// visible only for course questions.
    /// </summary>
    public bool IsBoardViewDisplay { get; set; }
    public bool IsCourseQuestion { get; set; }

    /// <summary>
    /// Panel height without the notation text; resizePanel adds the white text's preferred height
    /// to it.
    /// </summary>
    private const int BASE_HEIGHT = 105;
    /// <summary>
    /// Captured in Start; until then its x is zero and resizePanel does nothing.
    /// </summary>
    private Vector2 mySize;

    void Awake()
    {
        // Hide both answer markers until SetData or IsValidAnswer shows one.
        ClearAnswerValidation();
    }

    void Start()
    {
        mySize = myDimension.sizeDelta;
        resizePanel();
    }

    private GenericCallback variationRemoveCallback, saveVariationCallback;

    /// <summary>
    /// The remove callback runs from RemoveMe after the panel is hidden.
    /// </summary>
    public void SetVariationRemoveCallback(GenericCallback removeCallback, GenericCallback saveVariationCallback)
    {
        variationRemoveCallback = removeCallback;
        this.saveVariationCallback = saveVariationCallback;
    }

    /// <summary>
    /// Keeps the given list reference, makes this panel the current variation and redraws the
    /// notation. It sends the whole line as a ValidatePuzzleMove only when validation is on,
    /// validate is true and puzzleID is positive, so the default id and the validate=false calls
    /// from setupBoardToCurrentMoves and clearBoard never send.
    /// </summary>
    public void RecordMove(List<string[]> recordList, bool validate, long puzzleID = -1)
    {
        gameObject.SetActive(true);
        makeItEditable(false);
        moveList = recordList;
        ViewUtils.SetWhiteAndBlackMoves(Utilities.GetMoveNameNotations(moveList)[1], whiteNotationText, blackNotationText);

        resizePanel();

        // resetMoveNotations turns SendValidateMove off while replaying, so replayed moves are not
        // sent.
        if (GameTableController.Instance.SendValidateMove &&
            validate && puzzleID > 0)
        {
            string moves = MoveValueListString;
            if (moves.Length > 0)
            {
                Messages.PuzzleVariation variation = new Messages.PuzzleVariation();
                variation.moveNames = moves; 
                variation.moveNotations = MoveNotationListString;

                Messages.ValidatePuzzleMove validatePuzzleMove = new Messages.ValidatePuzzleMove();
                validatePuzzleMove.puzzleId = puzzleID;
                validatePuzzleMove.puzzleVariation = variation;

                Messages.MessageHandler.Instance.SendMessage(validatePuzzleMove);
            }
        }

        if (IsBoardViewDisplay)
        {
            editButton.gameObject.SetActive(false);
            saveButton.gameObject.SetActive(false);
            deleteVariationButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The getter returns true whenever the invalid marker is hidden, including after
    /// ClearAnswerValidation hides both. The setter always shows exactly one marker.
    /// </summary>
    public bool IsValidAnswer
    {
        get { return !invalidAnswer.gameObject.activeSelf; }
        set
        {
            validAnswer.SetActive(value);
            invalidAnswer.SetActive(!value);
        }
    }

    public void ClearAnswerValidation()
    {
        validAnswer.SetActive(false);
        invalidAnswer.SetActive(false);
    }

    /// <summary>
    /// Joins the names (list 0) with spaces and drops the trailing one: for a, b, c the loop builds
    /// "a b c " and returns "a b c".
    /// </summary>
    public string MoveValueListString
    {
        get
        {
            List<List<string>> moveNameNotation = Utilities.GetMoveNameNotations(moveList);
            string moveNames = "";
            foreach (string eachMove in moveNameNotation[0])
            {
                moveNames += eachMove + " ";
            }
            return moveNames.Substring(0, moveNames.Length - 1);
        }
    }

    /// <summary>
    /// Same join as MoveValueListString, over the notation list (list 1).
    /// </summary>
    public string MoveNotationListString
    {
        get
        {
            List<List<string>> moveNameNotation = Utilities.GetMoveNameNotations(moveList);
            string moveNotations = "";
            foreach (string eachMove in moveNameNotation[1])
            {
                moveNotations += eachMove + " ";
            }
            return moveNotations.Substring(0, moveNotations.Length - 1);
        }
    }

    /// <summary>
    /// Loads a saved variation, shows its validity and replays its names on the board. In a board
    /// view the strings are rebuilt from moveList; otherwise OnSaveClick saves and greys the panel,
    /// which also plays the click sound and resets the board. Exceptions are only logged, so the
    /// panel may be left partly set up.
    /// </summary>
    public void SetData(Messages.BasePuzzleVariation puzzleVariation, bool canEdit)
    {
        gameObject.SetActive(true);
        makeItEditable(false);

        moveNameList = puzzleVariation.moveNames;
        moveNotationList = puzzleVariation.moveNotations;

        IsValidAnswer = puzzleVariation.isValid;

        try
        {
            // Split on single spaces, so names must be separated by exactly one space.
            List<string> moveNames = new List<string>(puzzleVariation.moveNames.Split(' '));
            resetMoveNotations(moveNames);
            resizePanel();
            if(IsBoardViewDisplay)
            {
                setMoveNameNotationList();
            }
            else
            {
                OnSaveClick();
            }
            if (!canEdit)
            {
                editButton.gameObject.SetActive(false);
                saveButton.gameObject.SetActive(false);
                deleteMoveButton.gameObject.SetActive(false);
                deleteVariationButton.gameObject.SetActive(false);
            }
            // Outside course questions a board view shows neither playback controls nor answer
            // markers.
            if(IsBoardViewDisplay && !IsCourseQuestion)
            {
                playButton.gameObject.SetActive(false);
                stopButton.gameObject.SetActive(false);
                ClearAnswerValidation();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    private void resizePanel()
    {
        // Needs Start to have captured the size and more than one full move; a text height of 40
        // gives 105 + 40 = 145.
        if (moveList.Count > 1 && mySize.x > 0)
        {
            mySize.y = BASE_HEIGHT + whiteNotationText.preferredHeight;
            myDimension.sizeDelta = mySize;
        }
    }

    /// <summary>
    /// If any variation is current, this one included, a popup asks to save it first; Save saves it
    /// and then makes this panel editable and current, Go Back just closes the popup.
    /// </summary>
    public void OnEditClick()
    {
        AudioObject.Instance.PlayButtonClick();
        if(PuzzleSolver.Instance.CurrentVariation != null)
        {
            string title = "Unsaved Variation";
            string msg = "Variation '<0>' is not saved.\nPlease save it before editing Variation '<1>'.".Replace("<0>", PuzzleSolver.Instance.CurrentVariation.VariationName);
            msg = msg.Replace("<1>", variationName.text);

            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
            confirmationPopup.SetMessage(title, msg);
            confirmationPopup.SetYesNoButtonText("Save", "Go Back");
            confirmationPopup.SetCallback(() =>
            {
                PuzzleSolver.Instance.CurrentVariation.OnSaveClick();
                makeItEditable(true);
                confirmationPopup.hidePopup();
            } , confirmationPopup.hidePopup);
            confirmationPopup.showPopup();
        }
        else
        {
            makeItEditable(true);
        }
    }

    /// <summary>
    /// Makes this panel current and shows its save button, which makes IsSaved false. From an edit
    /// click, Board records into this panel's moveList and OnStopClick replays the line, since this
    /// panel is now current.
    /// </summary>
    private void makeItEditable(bool fromEditClick)
    {
        greyout.gameObject.SetActive(false);
        deleteMoveButton.gameObject.SetActive(!IsBoardViewDisplay || IsCourseQuestion);
        saveButton.gameObject.SetActive(true);
        editButton.gameObject.SetActive(false);
        PuzzleSolver.Instance.CurrentVariation = this;
        if (fromEditClick)
        {
            Board.Instance.SetRecordList(moveList);
            OnStopClick();
        }
    }

    /// <summary>
    /// Hiding the save button is what makes IsSaved true.
    /// </summary>
    public void MakeItNonEditable()
    {
        greyout.gameObject.SetActive(true);
        saveButton.gameObject.SetActive(false);
        editButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The first press stops other variations, clears the notation and has Board play the line,
    /// appending each white and black notation as it is played; later presses only resume while
    /// isResume is set. A false value pauses.
    /// </summary>
    public void OnPlayClick(bool play)
    {
        AudioObject.Instance.PlayButtonClick();
        playImage.gameObject.SetActive(!play);
        pauseImage.gameObject.SetActive(play);

        if (play)
        {
            if (isResume)
            {
                Board.Instance.ResumeMoveList();
            }
            else
            {
                PuzzleSolver.Instance.StopAllOtherVariations(this);
                PuzzleSolver.Instance.EnableButtonsOnPlay(true);
                whiteNotationText.text = "";
                blackNotationText.text = "";
                List<List<string>> moveNameNotations = Utilities.GetMoveNameNotations(moveList);
                Board.Instance.PlayMoveList(moveNameNotations[0], moveNameNotations[1],
                    delegate (string whiteNotation, string blackNotation)
                    {
                        whiteNotationText.text += whiteNotation;
                        blackNotationText.text += blackNotation;
                    });
                isResume = true;
            }
        }
        else
        {
            Board.Instance.PauseMoveList();
        }
    }

    /// <summary>
    /// Stops playback, shows the full notation again and, for the current variation, replays the
    /// names so the board ends at the last move.
    /// </summary>
    public void OnStopClick(bool playSound = false)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        PuzzleSolver.Instance.EnableButtonsOnPlay(false);
        isResume = false;
        playButton.isOn = false;
        playImage.gameObject.SetActive(true);
        pauseImage.gameObject.SetActive(false);

        // Names are read before resetMoveNotations clears moveList; read afterwards, nothing would
        // be replayed.
        List<List<string>> moveNameNotations = Utilities.GetMoveNameNotations(moveList);
        ViewUtils.SetWhiteAndBlackMoves(moveNameNotations[1], whiteNotationText, blackNotationText);
        Board.Instance.StopMoveList();

        if (Equals(PuzzleSolver.Instance.CurrentVariation))
        {
            resetMoveNotations(moveNameNotations[0]);
        }
    }

    /// <summary>
    /// Resets the board and replays each name with recording on; this method clears moveList but
    /// does not refill it itself. The third argument is true only for the last name. Validation is
    /// switched back on at the end, also for an empty list.
    /// </summary>
    private void resetMoveNotations(List<string> moveNames)
    {
        GameTableController.Instance.SendValidateMove = false;
        if (moveList != null)
        {
            moveList.Clear();
        }
        Board.Instance.ClearRecordList();
        Board.Instance.setupBoard(new string[] { }, true, true);
        Board.Instance.IsRecording = true;
        int count = moveNames.Count;
        for (int i = 0; i < count; i++)
        {
            Board.Instance.makeMovePawnRequest(moveNames[i], false, (i == (count - 1)), true);
        }
        GameTableController.Instance.SendValidateMove = true;
    }

    /// <summary>
    /// While playing, save, edit and delete-move are hidden. Otherwise save shows only on the
    /// current variation, and it is set before edit because IsSaved reads the save button.
    /// </summary>
    public void EnableButtonsOnPlay(bool isPlaying)
    {
        if(isPlaying)
        {
            saveButton.gameObject.SetActive(false);
            editButton.gameObject.SetActive(false);
            deleteMoveButton.gameObject.SetActive(false);
        }
        else
        {
            saveButton.gameObject.SetActive(Equals(PuzzleSolver.Instance.CurrentVariation));
            editButton.gameObject.SetActive(IsSaved);
            deleteMoveButton.gameObject.SetActive(!IsBoardViewDisplay || IsCourseQuestion);
        }
    }

    /// <summary>
    /// In puzzle solving a second half-move is removed when the remaining last one is the player's
    /// own, so a move and its reply go together. A white player with [e4, e5], [Nf3, Nc6] loses
    /// Nc6, leaving [Nf3, null], then Nf3.
    /// </summary>
    public void OnDeleteClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string[] newBoard = removeLastMove();
        if(GameTableController.Instance.IsPuzzleSolving)
        {
            int count = moveList.Count;
            if (count > 0 && ((Board.Instance.AmIWhite && moveList[count - 1][1] == null) ||
                       (!Board.Instance.AmIWhite && moveList[count - 1][1] != null)))
            {
                newBoard = removeLastMove();
            }
        }
        setupBoardToCurrentMoves(newBoard);
    }

    public void AutoCallRemoveLastMove()
    {
        setupBoardToCurrentMoves(removeLastMove());
    }

    /// <summary>
    /// Drops the last half-move and returns the space-split record of the move now last, as the
    /// board setup to restore; needs at least one row. A filled black slot is nulled, and a row
    /// whose white slot is "..." is removed with an empty setup. Otherwise the row is removed and
    /// the setup comes from the previous row's black record, or is empty when no row is left.
    /// </summary>
    private string[] removeLastMove()
    {
        int count = moveList.Count;
        string[] lastMoveList = moveList[count - 1];
        string[] nextBoardSetup = new string[] { };

        if (lastMoveList[1] != null)
        {
            lastMoveList[1] = null;
            if ("...".Equals(lastMoveList[0]))
            {
                moveList.RemoveAt(count - 1);
            }
            else
            {
                nextBoardSetup = lastMoveList[0].Split(' ');
                moveList[count - 1][1] = null;
            }
        }
        else
        {
            if (count > 1)
            {
                nextBoardSetup = moveList[count - 2][1].Split(' ');
            }
            moveList.RemoveAt(count - 1);
        }
        return nextBoardSetup;
    }

    /// <summary>
    /// On yes the panel is removed, then the current variation is saved, or PuzzleSolver saves when
    /// none is current.
    /// </summary>
    public void OnRemoveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        PuzzleSolver.Instance.StopAllOtherVariations(null);
        string title = "Delete '<0>'".Replace("<0>", variationName.text);
        string msg = "Are you sure you want to delete the variation '<0>'?\nYou cannot retrieve it.".Replace("<0>", variationName.text);

        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
        confirmationPopup.SetMessage(title, msg);
        confirmationPopup.SetCallback(() =>
        {
            RemoveMe();
            confirmationPopup.hidePopup();
            if (PuzzleSolver.Instance.CurrentVariation != null)
            {
                PuzzleSolver.Instance.CurrentVariation.OnSaveClick();
            }
            else
            {
                PuzzleSolver.Instance.SaveCurrentVariation();
            }
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }

    /// <summary>
    /// Redraws without validation and removes the panel once no moves remain.
    /// </summary>
    private void setupBoardToCurrentMoves(string[] newBoard)
    {
        Board.Instance.setupBoard(newBoard, true, true);
        RecordMove(moveList, false);
        if(moveList.Count <= 0)
        {
            RemoveMe();
        }
    }

    /// <summary>
    /// CurrentVariation is nulled after clearBoard because clearBoard's RecordMove makes this panel
    /// current again.
    /// </summary>
    public void RemoveMe()
    {
        if (Equals(PuzzleSolver.Instance.CurrentVariation))
        {
            moveList.Clear();
            clearBoard();
            PuzzleSolver.Instance.CurrentVariation = null;
        }
        gameObject.SetActive(false);
        if (variationRemoveCallback != null)
        {
            variationRemoveCallback();
        }
        PuzzleSolver.Instance.CheckForVariationMessage();
    }

    /// <summary>
    /// Material value is read before the board is reset. The panel then keeps its own copy of
    /// moveList, detached from the list handed to Board.SetRecordList, before the record list is
    /// cleared.
    /// </summary>
    public void OnSaveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        materialValue = Board.Instance.GetMaterialValue();
        setMoveNameNotationList();
        moveList = new List<string[]>(moveList);
        Board.Instance.ClearRecordList();
        MakeItNonEditable();
        Board.Instance.setupBoard(new string[] { }, true, true);
        PuzzleSolver.Instance.SaveCurrentVariation();
    }

    /// <summary>
    /// Returns an error message, or an empty string when the line fits. Reading MoveNames may save
    /// the panel first. The count is names minus one, then 1 when at most 1, else (n + 1) / 2: 5
    /// names give 4, then 2 moves, which fails a limit of 1. A limit of 0 or less is not checked.
    /// </summary>
    public string CheckValidity(Messages.Puzzle puzzle)
    {
        int moveCount = MoveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries).Length - 1;
        moveCount = moveCount <= 1 ? 1 : (moveCount + 1) / 2;

        if (puzzle.moveCount > 0 && puzzle.moveCount < moveCount)
        {
           return "A solution should not contain more than <0>".Replace("<0>",
                puzzle.moveCount + (puzzle.moveCount > 1 ? " moves." : " move."));
        }

        // The last half-move is black's record if present, else white's; its field 6 notation
        // marks checkmate with #.
        string[] lastMove = moveList[moveList.Count - 1];
        string[] nextMove = lastMove[1] == null ? lastMove[0].Split(' ') :
            lastMove[1].Split(' ');

        // Checkmate must be played by the side to move: with white to play the last row has no
        // black reply, with black to play it has one. A draw must not end in mate.
        if (puzzle.result == PuzzleResult.CHECKMATE)
        {
            if (!nextMove[6].Contains("#"))
            {
                return "A solution should end with a Checkmate";
            }
            else if ((puzzle.isWhiteToPlay && lastMove[1] != null) || (!puzzle.isWhiteToPlay && lastMove[1] == null))
            {
                return "A solution should end with <0>'s move.".Replace("<0>", puzzle.isWhiteToPlay ? "White" : "Black");
            }
        }
        else if (puzzle.result == PuzzleResult.DRAW)
        {
            if (nextMove[6].Contains("#"))
            {
                return "A solution should not end with a Checkmate";
            }
        }
        return "";
    }

    /// <summary>
    /// Skips a leading "..." white slot and the empty black slot of the last row, then trims the
    /// trailing space.
    /// </summary>
    private void setMoveNameNotationList()
    {
        moveNameList = "";
        moveNotationList = "";
        int moveCount = moveList.Count;
        string notationString = "";
        for (int i = 0; i < moveCount; i++)
        {
            if (!(i == 0 && "...".Equals(moveList[0][0])))
            {
                notationString = moveList[i][0];
                moveNameList += notationString.Split(' ')[7] + " ";
                moveNotationList += notationString.Split(' ')[6] + " ";
            }

            if (!(i == (moveCount - 1) && moveList[i][1] == null))
            {
                notationString = moveList[i][1];
                moveNameList += notationString.Split(' ')[7] + " ";
                moveNotationList += notationString.Split(' ')[6] + " ";
            }
        }

        if(moveNameList.Length > 0)
        {
            moveNameList = moveNameList.Substring(0, moveNameList.Length - 1);
        }
        if (moveNotationList.Length > 0)
        {
            moveNotationList = moveNotationList.Substring(0, moveNotationList.Length - 1);
        }
    }

    public string VariationName
    {
        get { return variationName.text; }
        set { variationName.text = value; }
    }

    /// <summary>
    /// Reading may save an unsaved panel, with click sound and board reset; in a board view it
    /// rebuilds the strings from moveList.
    /// </summary>
    public string MoveNames
    {
        get
        {
            if (!IsSaved)
            {
                OnSaveClick();
            }
            else if(IsBoardViewDisplay)
            {
                setMoveNameNotationList();
            }
            return moveNameList;
        }
    }

    /// <summary>
    /// Not refreshed on read; it holds what SetData or the last rebuild set.
    /// </summary>
    public string MoveNotations
    {
        get { return moveNotationList; }
    }

    public bool IsSaved
    {
        get { return !saveButton.gameObject.activeSelf; }
    }

    /// <summary>
    /// Empties the board and redraws the panel from moveList without validation.
    /// </summary>
    private void clearBoard()
    {
        Board.Instance.setupBoard(new string[] { }, true, true);
        RecordMove(moveList, false);
    }
}
