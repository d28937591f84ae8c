/*
 * Shows one board position as a thumbnail card in the question editor and reports the user's
 * actions to its owner through the four callbacks given to SetCallbacks. SetBoardView must run
 * first: it stores the answer FEN, the current FEN and the course flag, and the layout, the tick
 * mark and the visible buttons all depend on them. Making the card editable loads its FEN into the
 * shared Board singleton and hooks the board's change callback, so each move on the main board
 * updates this card's FEN and redraws the thumbnail. GetBoardViewData packs the current FEN and
 * the tick state into a puzzle variation.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardViewDisplay : MonoBehaviour
{
    [SerializeField]
    private Text numberText;

    [SerializeField]
    private Transform rightAnswerButton;

    [SerializeField]
    private GameObject rightMark;

    [SerializeField]
    private GameObject addNewDisplayButton;

    [SerializeField]
    private GameObject editBoardButton;

    [SerializeField]
    private GameObject deleteViewButton;

    [SerializeField]
    private GameObject nonEditMasker;

    [SerializeField]
    private List<Image> pawnList;

    private CommonUtils.GenericCallback addCallback;
    private CommonUtils.GenericCallback onEditCallback;
    private CommonUtils.GenericCallbackWithData deleteCallback;
    private CommonUtils.GenericCallbackWithData onOptionSelectCallback;

    /// <summary>
    /// Chooses between two modes. In course mode the tick follows whether the FEN matches the
    /// answer, and the add and delete buttons can show. Otherwise the owner sets the tick through
    /// option selection, and clicking the image starts editing.
    /// </summary>
    private bool isCourseQuestion;

    /// <summary>
    /// Filled from initialFen in SetBoardView and compared with currentFen to drive the tick in
    /// course mode.
    /// </summary>
    private string answerFen = "";
    private string currentFen = "";

    private void Awake()
    {
        rightMark.SetActive(false);
    }

    public void SetCallbacks(CommonUtils.GenericCallback onAddClick, CommonUtils.GenericCallback onEditCallback, CommonUtils.GenericCallbackWithData onDeleteCallback, CommonUtils.GenericCallbackWithData onOptionSelect)
    {
        addCallback = onAddClick;
        this.onEditCallback = onEditCallback;
        deleteCallback = onDeleteCallback;
        onOptionSelectCallback = onOptionSelect;
    }

    /// <summary>
    /// Course-mode offsets for the right-answer button and the number label; non-course mode puts
    /// both at y 0.
    /// </summary>
    private const int RIGHT_ANSWER_Y = -40;
    private const int NUMBER_TEXT_Y = 45;

    public void OnAddNewDisplay()
    {
        AudioObject.Instance.PlayButtonClick();
        addCallback?.Invoke();
        // This runs after the add callback, so in course mode this card is locked and its edit
        // button shows again.
        if (isCourseQuestion)
        {
            EditableView = false;
        }
    }

    public void SetBoardView(int index, string initialFen, string currentFen, bool isCourseQuestion)
    {
        gameObject.SetActive(true);

        answerFen = initialFen;
        this.currentFen = currentFen;
        this.isCourseQuestion = isCourseQuestion;

        SetIndex(index);
        setupBoardViewDisplay();
        // Course cards start editable, which also takes over the shared board. The card set up
        // last therefore receives the board's moves.
        if (this.isCourseQuestion)
        {
            EditableView = true;
        }
    }

    private void setupBoardViewDisplay()
    {
        // In non-course mode this clears the tick on every redraw, including redraws caused by
        // moves on the board.
        rightMark.SetActive(isCourseQuestion && currentFen.Equals(answerFen));

        int numberTextY = NUMBER_TEXT_Y;
        // The button's x mirrors the add button. For example, with the add button at x 120, course
        // mode gives (-120, -40), while non-course mode flips it back to (120, 0).
        Vector2 rightButtonPos = new Vector2(-addNewDisplayButton.transform.localPosition.x,
            RIGHT_ANSWER_Y);
        if (!isCourseQuestion)
        {
            rightButtonPos.x = -rightButtonPos.x;
            rightButtonPos.y = 0;
            numberTextY = 0;
        }

        ViewUtils.SetYPos(numberText.transform, numberTextY);
        ViewUtils.SetPosition(rightAnswerButton, rightButtonPos);

        ViewUtils.PrepareBoard(pawnList, currentFen, null, null, true, null);
    }

    public void SetIndex(int index)
    {
        // Each call moves the card to the end of its parent's children, so calling SetIndex in
        // order lays the cards out in that order.
        transform.SetAsLastSibling();
        numberText.text = "" + index + ". ";
    }

    public void OnEditBoard(bool playSound)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }

        onEditCallback?.Invoke();
        EditableView = true;
    }

    public void OnDeleteView()
    {
        AudioObject.Instance.PlayButtonClick();
        deleteCallback?.Invoke(this);
    }

    public void OnRightAnswer(bool playSound)
    {
        // Only non-course cards that are not already ticked forward the selection. The owner
        // receives this card and decides on the tick.
        if (!isCourseQuestion && !rightMark.activeSelf)
        {
            if (playSound)
            {
                AudioObject.Instance.PlayButtonClick();
            }
            onOptionSelectCallback?.Invoke(this);
        }
    }

    public void MarkAsWrongAnswer()
    {
        rightMark.SetActive(false);
    }

    public void OnBoardImageClick()
    {
        if (!isCourseQuestion)
        {
            OnEditBoard(true);
        }
    }

    public bool EditableView
    {
        // Reads as editable while the non-edit masker is hidden.
        get { return !nonEditMasker.activeSelf; }

        set
        {
            if (isCourseQuestion)
            {
                editBoardButton.SetActive(!value);
                addNewDisplayButton.SetActive(value);
            }else
            {
                editBoardButton.SetActive(false);
                addNewDisplayButton.SetActive(false);
            }

            nonEditMasker.SetActive(!value);

            // Setting true replaces the board's change callback, so only the latest editable card
            // follows moves. Setting false leaves that hook in place.
            if (value)
            {
                Board.Instance.setupBoard(currentFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries), true, true);
                Board.Instance.FreeMovementBoardChangeCallback = delegate ()
                {
                    currentFen = Board.Instance.GetCurrentBoardFENString();
                    setupBoardViewDisplay();
                };
            }
        }
    }

    public void EnableDelete(bool enable)
    {
        // The delete button can only show in course mode.
        deleteViewButton.SetActive(enable && isCourseQuestion);
    }

    public bool IsCorrectAnswer
    {
        get { return rightMark.activeSelf; }

        set { rightMark.SetActive(value); }
    }

    public T GetBoardViewData<T>() where T : BasePuzzleVariation, new()
    {
        var boardData = new T();
        boardData.moveNames = currentFen;
        // isValid is taken from whether the tick mark is showing.
        boardData.isValid = rightMark.activeSelf;

        return boardData;
    }

    public string GetBoardViewFen()
    {
        return currentFen;
    }
}
