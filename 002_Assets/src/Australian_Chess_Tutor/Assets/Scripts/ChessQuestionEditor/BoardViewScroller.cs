/*
 * Manages a row of board previews for a chess question's answer variations, all cloned from the
 * first serialized entry, which is never destroyed and is only hidden when cleared. Views are
 * filled either from the live board's FEN or from saved variations. Each view is wired back to
 * this scroller through callbacks for adding, deleting, locking and picking the correct answer.
 * List order decides each view's 1-based index, and picking a view marks it as the only correct
 * one.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class BoardViewScroller : MonoBehaviour
{
    [SerializeField]
    private List<BoardViewDisplay> boardList;

    /// <summary>
    /// Invoked after a view is picked as the correct answer, once every view's correct flag has
    /// been updated.
    /// </summary>
    private CommonUtils.GenericCallback onAnswerSelect;

    /// <summary>
    /// FEN used as every view's starting position, and the position a view added by the user starts
    /// from.
    /// </summary>
    private string finalAnswerString = "";

    private bool isCourseQuestion;

    private void Awake()
    {
        ClearAll();
    }

    public bool IsCourseQuestion
    {
        get { return isCourseQuestion; }
        set { isCourseQuestion = value; }
    }

    /// <summary>
    /// Looks only at the first view, the template that ClearAll hides and AddingBoardView shows.
    /// </summary>
    public bool HasAnyActiveBoardView { get { return boardList[0].gameObject.activeSelf; } }

    public CommonUtils.GenericCallback OnAnswerSelect { set { onAnswerSelect = value; } }

    public void AddingBoardView()
    {
        ClearAll();

        finalAnswerString = Board.Instance.GetCurrentBoardFENString();

        boardList[0].gameObject.SetActive(true);
        setBoardViewData(boardList[0], finalAnswerString, finalAnswerString);
        // The first view keeps delete disabled, so the only view cannot be removed.
        boardList[0].EnableDelete(false);
    }

    /// <summary>
    /// The first valid variation's moves become the starting FEN for all views; if none is valid,
    /// the previous value is kept. Index 0 is read unconditionally, so the list needs at least one
    /// entry. Each later variation is cloned into a new view and the view before it is locked, so
    /// this loop leaves only the newest view unlocked.
    /// </summary>
    public void SetBoardViewData<T>(List<T> boardViewList) where T : BasePuzzleVariation
    {
        int listSize = boardViewList.Count;
        for (int i = 0; i < listSize; i++)
        {
            if (boardViewList[i].isValid)
            {
                finalAnswerString = boardViewList[i].moveNames;
                break;
            }
        }

        setBoardViewData(boardList[0], finalAnswerString,  boardViewList[0].moveNames);
        for (int i = 1; i < listSize; i++)
        {
            addBoardView(boardViewList[i].moveNames);
            boardList[i - 1].EditableView = false;
        }
    }

    private void addBoardView()
    {
        // Used as the add callback, so a view added by the user starts at the answer's starting
        // position.
        addBoardView(finalAnswerString);
    }

    private void addBoardView(string currentFen)
    {
        boardList[0].EnableDelete(true);
        // Clones the first view; the clone gets the same parent and keeps its local layout because
        // worldPositionStays is false.
        var newView = Instantiate(boardList[0]);
        boardList.Add(newView);

        newView.transform.SetParent(boardList[0].transform.parent, false);

        // Count is read after the Add, so the new view's index equals the list size, e.g. 3 when
        // two views already existed.
        setBoardViewData(newView, finalAnswerString, currentFen);
    }

    private void setBoardViewData(BoardViewDisplay boardView, string initialFen, string currentFen)
    {
        boardView.SetCallbacks(addBoardView, MakeAllViewsNonEditable, deleteBoardView, deselectAllViews);
        boardView.SetBoardView(boardList.Count, initialFen, currentFen, isCourseQuestion);
    }

    /// <summary>
    /// Removes the view, renumbers the views after it, and hands editing to its predecessor. Trace
    /// with [A,B,C], deleting editable B: at i=1 it is removed, i becomes 0 and listSize 2, A gets
    /// OnEditBoard(false), then i=1 is C, which gets SetIndex(2). Deleting the first view leaves i
    /// at -1, so Mathf.Max picks the new first view.
    /// </summary>
    private void deleteBoardView(object deleteObject)
    {
        int listSize = boardList.Count;
        BoardViewDisplay deleteView = (BoardViewDisplay)deleteObject;

        for (int i = 0; i < listSize; i++)
        {
            if (boardList[i].Equals(deleteView))
            {
                bool wasEditable = deleteView.EditableView;
                Destroy(boardList[i].gameObject);
                boardList.RemoveAt(i);
                i--;
                listSize--;

                if (wasEditable && listSize > 0 && i < listSize)
                {
                    boardList[Mathf.Max(i, 0)].OnEditBoard(false);
                }

            }
            else
            {
                boardList[i].SetIndex(i + 1);
            }
        }

        // The last remaining view cannot be deleted.
        if (boardList.Count == 1)
        {
            boardList[0].EnableDelete(false);
        }
    }

    /// <summary>
    /// Appends to the given list, creating one if it is null, and skips hidden views.
    /// </summary>
    public List<T> GetBoardViewData<T>(List<T> answerList) where T : BasePuzzleVariation, new()
    {
        if (answerList == null)
        {
            answerList = new List<T>();
        }
        int listSize = boardList.Count;
        for (int i = 0; i < listSize; i++)
        {
            if (boardList[i].gameObject.activeSelf)
            {
                answerList.Add(boardList[i].GetBoardViewData<T>());
            }
        }

        return answerList;
    }

    public bool HasBoardViewData
    {
        get
        {
            int listSize = boardList.Count;
            for (int i = 0; i < listSize; i++)
            {
                if (boardList[i].gameObject.activeSelf)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool HasCorrectAnswerBoardView
    {
        get
        {
            int listSize = boardList.Count;
            for (int i = 0; i < listSize; i++)
            {
                if (boardList[i].gameObject.activeSelf)
                {
                    if (boardList[i].IsCorrectAnswer)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns the FEN of the first shown view marked correct, or an empty string if there is none.
    /// </summary>
    public string GetCorrectAnswerBoardView()
    {
        int listSize = boardList.Count;
        for (int i = 0; i < listSize; i++)
        {
            if (boardList[i].gameObject.activeSelf)
            {
                if (boardList[i].IsCorrectAnswer)
                {
                    return boardList[i].GetBoardViewFen();
                }
            }
        }

        return "";
    }


    public void MakeAllViewsNonEditable()
    {
        int listSize = boardList.Count;
        for (int i = 0; i < listSize; i++)
        {
            boardList[i].EditableView = false;
        }
    }

    private void deselectAllViews(object selectedObject)
    {
        BoardViewDisplay selectedView = (BoardViewDisplay)selectedObject;

        int listSize = boardList.Count;
        for (int i = 0; i < listSize; i++)
        {
            // Only the picked view stays flagged correct; every other view is cleared.
            boardList[i].IsCorrectAnswer = boardList[i].Equals(selectedView);
        }

        onAnswerSelect?.Invoke();
    }

    /// <summary>
    /// Always removes index 1, so the loop count stays right as the list shrinks; index 0 is the
    /// template and is only hidden. The board's free-movement callback is cleared as well.
    /// </summary>
    public void ClearAll()
    {
        int listSize = boardList.Count;
        for (int i = 1; i < listSize; i++)
        {
            Destroy(boardList[1].gameObject);
            boardList.RemoveAt(1);
        }
        boardList[0].gameObject.SetActive(false);
        Board.Instance.FreeMovementBoardChangeCallback = null;
    }
}
