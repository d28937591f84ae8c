/*
 * Drives a Unity UI panel that records, lists, validates and submits chess-move variations for a
 * puzzle, alongside an optional scroller of board views. Moves go through RecordMove into
 * CurrentVariation, which is taken from a pool of PuzzleVariationPanel objects where an inactive
 * entry counts as free. GetPuzzleVariations gathers the active, non-empty, de-duplicated move
 * lists. postPuzzleWithCallback checks them against puzzleQuestion and hands them to the submit or
 * system-puzzle callback. SetCallbacks, SetPuzzleQuestion and IsCourseQuestion should be set
 * before saved data is loaded or a submit runs, because those paths read them.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSolver : MonoBehaviour
{
    public enum PuzzleMode
    {
        CoursePuzzle = 2
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null while no panel exists.
    /// </summary>
    private static PuzzleSolver instance;

    [SerializeField] private RectTransform myTransform;
    [SerializeField] private Button submitButton;
    [SerializeField] private GameObject systemPuzzleButton;
    [SerializeField] private Transform variationParent;
    [SerializeField] private GameObject createVariationMessage;
    [SerializeField] private GameObject saveVariationMessage;

    [SerializeField] private BoardViewScroller boardViewScroller;
    [SerializeField] private GameObject initialBoardButton;
    
    [SerializeField] private ScrollRect scroller;
    [SerializeField] private RectTransform leftPanel, rightPanel;
    
    /// <summary>
    /// Pool of variation panels; hidden entries are kept for reuse, so every loop here treats only
    /// active entries as real variations.
    /// </summary>
    List<PuzzleVariationPanel> variationList = new List<PuzzleVariationPanel>();
    private PuzzleVariationPanel currVariation = null;
    CommonUtils.GenericCallbackWithData onSaveCallback;
    CommonUtils.GenericCallbackWithData onSubmitCallback;
    CommonUtils.GenericCallbackWithData onSystemPuzzleCallback;
    
    private Puzzle puzzleQuestion = null;
    private bool isPuzzleSolver = false;
    private bool isCourseQuestion = false;
    private string initialBoardFen = "";

    private void Awake()
    {
        instance = this;
        
        // The scroller is hidden before setPanelSize runs, because setPanelSize reads its active
        // state to choose the landscape height.
        boardViewScroller.gameObject.SetActive(false);
        initialBoardButton.SetActive(false);
        setPanelSize();
    }
    
    public static PuzzleSolver Instance => instance;

    public void OnDestroy()
    {
        instance = null;
    }
    
    public bool AddMultipleBoardViews { get; set; }

    public PuzzleVariationPanel CurrentVariation
    {
        get => currVariation;
        set
        {
            currVariation = value;
            CheckForVariationMessage();
        }
    }

    /// <summary>
    /// The create message shows only while board views are hidden. The save message replaces it
    /// only when a current variation exists, at least one pooled panel is active, and board views
    /// are hidden.
    /// </summary>
    public void CheckForVariationMessage()
    {
        createVariationMessage.SetActive(!boardViewScroller.gameObject.activeSelf);
        saveVariationMessage.SetActive(false);
        if (currVariation != null)
        {
            for (int i = 0, cnt = variationList.Count; i < cnt; i++)
            {
                if (variationList[i].gameObject.activeSelf)
                {
                    createVariationMessage.SetActive(false);
                    saveVariationMessage.SetActive(!boardViewScroller.gameObject.activeSelf);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Without a course panel, this copies BottomBG's size and position; in landscape, a course
    /// question or visible board views force the height to 500. With a course panel, placement
    /// waits 0.2 seconds and uses this panel's own rect width. When called from Awake,
    /// isCourseQuestion is still false.
    /// </summary>
    private void setPanelSize()
    {
        if(!GameTableController.Instance.CoursePanel)
        {
            float width = GameTableController.Instance.BottomBG.sizeDelta.x;
            float height = GameTableController.Instance.BottomBG.sizeDelta.y;
            if (GlobalData.Instance.IsLandscape)
            {
                if (isCourseQuestion || boardViewScroller.gameObject.activeSelf)
                    height = 500;
            }
        
            ((RectTransform)transform).sizeDelta = new Vector2(width, height);
            transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
            setInnerPanelPlacement(width);
            return;
        }
        
        Scene0Controller.Instance.CallAfterDelay(0.2f, () =>
        {
            setInnerPanelPlacement(myTransform.rect.width);
        });
    }

    /// <summary>
    /// Splits the width 54.9% / 44.9%. For a width of 1000, the left panel is 549 wide at x = (549
    /// - 1000) / 2 = -225.5, and the right panel is 449 wide at x = 275.5. With centred pivots,
    /// each panel sits against its own side, leaving a small gap between them.
    /// </summary>
    private void setInnerPanelPlacement(float myWidth)
    {
        ViewUtils.SetWidth(leftPanel, myWidth * 0.549f);
        ViewUtils.SetWidth(rightPanel, myWidth * 0.449f);
        
        ViewUtils.SetXPos(leftPanel, (leftPanel.sizeDelta.x - myWidth) * 0.5f);
        ViewUtils.SetXPos(rightPanel, (myWidth - rightPanel.sizeDelta.x) * 0.5f);
    }

    public void SetPuzzleQuestion(Puzzle puzzle)
    {
        puzzleQuestion = puzzle;
    }
    
    /// <summary>
    /// A status of 2 or less is editable. With hasBoardViews, only entry 0 becomes a variation
    /// panel and the rest go to the board-view scroller; for example, 4 entries give 1 panel and 3
    /// board views. GetRange(1, Count - 1) throws on an empty list, so hasBoardViews needs at least
    /// one entry.
    /// </summary>
    public void SetSavedData<T>(List<T> puzzleVariations, int puzzleStatus, string initialFEN = "", bool hasBoardViews=false) where T:BasePuzzleVariation
    {
        bool isEditable = puzzleStatus <= 2;
        for (int i = 0, cnt = hasBoardViews ? 1 : puzzleVariations.Count; i < cnt; i++)
        {
            getNewVariation().SetData(puzzleVariations[i], isEditable);
        }

        if (hasBoardViews)
        {
            setBoardViewData(puzzleVariations.GetRange(1, puzzleVariations.Count-1), initialFEN);
        }

        // Read-only puzzles hide the right-hand controls and lock the board.
        if (!isEditable)
        {
            rightPanel.gameObject.SetActive(false);
            Board.Instance.AlwaysDisableBoard = true;
        }
    }
    

    /// <summary>
    /// For course questions, the initial-board button stays hidden and the current variation is
    /// stopped. Otherwise the board is reset to the initial position without a click sound.
    /// </summary>
    private void setBoardViewData<T>(List<T> boardViewList, string initialBoardView) where T: BasePuzzleVariation
    {
        boardViewScroller.SetBoardViewData(boardViewList);
        initialBoardFen = initialBoardView;
        initialBoardButton.SetActive(!isCourseQuestion);

        if (isCourseQuestion)
        {
            currVariation.OnStopClick(false);
            return;
        }
        OnInitialBoardClick(false);
    }

    public bool IsCourseQuestion
    {
        get => isCourseQuestion;
        // The submit button is hidden whatever the value; SetAsBoardOptionsDisplay is what shows
        // it again.
        set
        {
            isCourseQuestion = value;
            submitButton.gameObject.SetActive(false);
            boardViewScroller.IsCourseQuestion = value;
        }
    }
    
    public void SetAsBoardOptionsDisplay(CommonUtils.GenericCallback onAnswerSelect)
    {
        submitButton.gameObject.SetActive(true);
        submitButton.GetComponentInChildren<Text>().text = isCourseQuestion ? "Add Board Views" : "Submit Answer";
        boardViewScroller.gameObject.SetActive(true);
        boardViewScroller.OnAnswerSelect = onAnswerSelect;
        systemPuzzleButton.SetActive(false);
    }

    public void SetAsPuzzleUploader()
    {
        isPuzzleSolver = false;
        submitButton.GetComponentInChildren<Text>().text = "Challenge Friends";
        // Whether the system-puzzle button appears depends on the puzzleUploadEnabled flag in the
        // stored ABFeatures socket message.
        showSystemPuzzleButton(GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().puzzleUploadEnabled);
    }
    
    public void SetAsPuzzleSolver()
    {
        isPuzzleSolver = true;
        submitButton.GetComponentInChildren<Text>().text = "Submit Answer";
        showSystemPuzzleButton(false);
    }

    private void showSystemPuzzleButton(bool showButton)
    {
        systemPuzzleButton.SetActive(showButton);

        // The messages are raised to 90 when the system-puzzle button is shown, so they sit above
        // it; otherwise they use 40.
        float yPos = showButton ? 90 : 40;
        ViewUtils.SetYPos(createVariationMessage.transform, yPos);
        ViewUtils.SetYPos(saveVariationMessage.transform, yPos);
    }

    /// <summary>
    /// A null callback makes postPuzzleWithCallback skip both validation and the call, though it
    /// still clears CurrentVariation.
    /// </summary>
    public void SetCallbacks(CommonUtils.GenericCallbackWithData submitCallback, 
        CommonUtils.GenericCallbackWithData saveCallback=null,
        CommonUtils.GenericCallbackWithData systemPuzzleCallback=null)
    {
        onSaveCallback = saveCallback;
        onSubmitCallback = submitCallback;
        onSystemPuzzleCallback = systemPuzzleCallback;
    }

    public bool IsValidAnswer
    {
        set
        {
            if(CurrentVariation != null)
                CurrentVariation.IsValidAnswer = value;
        }
    }
    
    public void RecordMove(List<string[]> recordList, bool validate)
    {
        // The first move recorded after a save or submit starts a fresh or reused panel.
        if (CurrentVariation == null)
        {
            CurrentVariation = getNewVariation();
        }

        // A position below 0.01 means the list is already at its bottom, so it is kept pinned
        // there as the new move is added.
        if (scroller.verticalNormalizedPosition < 0.01f)
        {
            scrollDown();
        }

        // -1 is passed as the puzzle id when no question has been set.
        CurrentVariation.RecordMove(recordList, validate, puzzleQuestion==null? (-1L) : puzzleQuestion.puzzleId);
    }

    /// <summary>
    /// Requires a current variation; no null check is made here.
    /// </summary>
    public void AutoCallRemoveLastMove()
    {
        CurrentVariation.AutoCallRemoveLastMove();
    }
    
    /// <summary>
    /// Copies only the name and the two string lists of the current variation; isValid keeps its
    /// default. CurrentVariation must be set.
    /// </summary>
    public T GetCurrentVariation<T>() where T : BasePuzzleVariation, new()
    {
        var variation = new T ();
        variation.variationName = CurrentVariation.VariationName;
        variation.moveNames = CurrentVariation.MoveValueListString;
        variation.moveNotations = CurrentVariation.MoveNotationListString;
        return variation;
    }

    /// <summary>
    /// The first inactive panel is reused and keeps its earlier name. Only a newly created panel is
    /// named, from the number of entries before it plus one; for example, with three active panels
    /// and no free one, the new panel is "V-4".
    /// </summary>
    private PuzzleVariationPanel getNewVariation()
    {
        PuzzleVariationPanel newVariation = null;
        var cnt = variationList.Count;
        var variationCount = 1;
        for (int i = 0; i < cnt; i++)
        {
            if (!variationList[i].gameObject.activeSelf)
            {
                newVariation = variationList[i];
                break;
            }
            variationCount++;
        }
            
        if (newVariation == null)
        {
            newVariation = PrefabHandler.Instance.getNewPrefab<PuzzleVariationPanel>(variationParent);
            ViewUtils.SetWidth(newVariation.transform, leftPanel.sizeDelta.x);
            newVariation.VariationName = "V-" + variationCount;
            variationList.Add(newVariation);
        }
        // Reused panels carry old state, so validation is reset, the panel is moved to the bottom
        // of the list, and the current mode flags are copied onto it.
        newVariation.ClearAnswerValidation();
        newVariation.gameObject.SetActive(true);
        newVariation.transform.SetAsLastSibling();
        newVariation.IsCourseQuestion = isCourseQuestion;
        newVariation.IsBoardViewDisplay = boardViewScroller.gameObject.activeSelf;
        return newVariation;
    }

    /// <summary>
    /// Passing null stops every active variation. Each failure is logged on its own, so the
    /// remaining panels are still stopped.
    /// </summary>
    public void StopAllOtherVariations(PuzzleVariationPanel exceptMe)
    {
        for (int i = 0, cnt = variationList.Count; i < cnt; i++)
        {
            try
            {
                var variation = variationList[i];
                if (variation.gameObject.activeSelf && !variation.Equals(exceptMe))
                {
                    variation.OnStopClick(false);
                }
            }
            catch (Exception err)
            {
                Debug.LogError(err.Message);
            }
        }
    }

    public void EnableButtonsOnPlay(bool isPlaying)
    {
        for (int i = 0, cnt = variationList.Count; i < cnt; i++)
        {
            var variation = variationList[i];
            if (variation.gameObject.activeSelf)
            {
                variation.EnableButtonsOnPlay(isPlaying);
            }
        }
    }

    /// <summary>
    /// Sends every de-duplicated active variation, not just the current one. It then clears
    /// CurrentVariation so the next recorded move opens a new panel.
    /// </summary>
    public void SaveCurrentVariation()
    {
        AudioObject.Instance.PlayButtonClick();
        onSaveCallback?.Invoke(GetPuzzleVariations<PuzzleVariation>());
        CurrentVariation = null;
    }
    

    public void OnInitialBoardClick(bool playSound)
    {
        if(playSound)
            AudioObject.Instance.PlayButtonClick();
        boardViewScroller.MakeAllViewsNonEditable();
        // The stored FEN is split on spaces with empty entries dropped, and the parts are passed
        // to setupBoard.
        Board.Instance.setupBoard(initialBoardFen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true, true);
    }
    
    public void OnSystemPuzzleClick()
    {
        AudioObject.Instance.PlayButtonClick();
        postPuzzleWithCallback(onSystemPuzzleCallback);
    }

    public void OnSubmitClick()
    {
        AudioObject.Instance.PlayButtonClick();
        postPuzzleWithCallback(onSubmitCallback);

        // This toggle runs even when postPuzzleWithCallback stopped on an invalid variation. With
        // board views active, it returns to the first variation, relabels the button and clears
        // the views; otherwise it starts adding board views and offers "Edit Moves".
        if (isCourseQuestion)
        {
            if (HasAnyActiveBoardView)
            {
                CurrentVariation = variationList[0];
                CurrentVariation.OnStopClick(false);
                submitButton.GetComponentInChildren<Text>().text = "Add Board Views";
                boardViewScroller.ClearAll();
            }
            else
            {
                submitButton.GetComponentInChildren<Text>().text = "Edit Moves";
                boardViewScroller.AddingBoardView();
            }
        }
    }

    public bool HasAnyActiveBoardView => boardViewScroller.HasAnyActiveBoardView;
    
    /// <summary>
    /// Validation runs only when a puzzle question is set. The first invalid active variation opens
    /// a popup and returns, leaving CurrentVariation as it was. In solver mode an empty result is
    /// also rejected.
    /// </summary>
    private void postPuzzleWithCallback(CommonUtils.GenericCallbackWithData callback)
    {
        if (callback != null)
        {
            if (puzzleQuestion != null)
            {
                for (int i = 0, cnt = variationList.Count; i < cnt; i++)
                {
                    var variation = variationList[i];
                    if (variation.gameObject.activeSelf)
                    {
                        // An empty string from CheckValidity means the moves passed; a variation
                        // flagged invalid still gets a generic message.
                        var emptyVariationOrNot = variation.CheckValidity(puzzleQuestion);
                        if (emptyVariationOrNot.Length == 0 && !variation.IsValidAnswer)
                        {
                            emptyVariationOrNot = "The given answer is Invalid.";
                        }
                        
                        if (emptyVariationOrNot.Length > 0)
                        {
                            emptyVariationOrNot +=
                                "\nPlease either DELETE <0> or CORRECT it.".Replace("<0>", variation.VariationName);
                            var popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                            popup.SetMessage("Invalid '" + variation.VariationName + "'",
                                emptyVariationOrNot, "Okay");
                            popup.showPopup();
                            return;
                        }
                    
                    }
                }
            }
            
            var puzzleVariations = GetPuzzleVariations<PuzzleVariation>();
            if (isPuzzleSolver && puzzleVariations.Count == 0)
            {
                var popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
                popup.SetMessage("No Solutions",
                    "Please provide solution for the puzzle", "Okay");
                popup.showPopup();
                return;
            }
            callback.Invoke(puzzleVariations);
        }

        CurrentVariation = null;
    }

    /// <summary>
    /// Variations are de-duplicated on the MoveNames string, and the first in list order wins; if
    /// V-1 and V-3 hold the same moves, only V-1 is returned. Null or empty move lists are skipped.
    /// Board-view data is added to the same list only when asked.
    /// </summary>
    public List<T> GetPuzzleVariations<T>(bool isQuestion=false, bool addBoardViewData = false) where T: BasePuzzleVariation, new()
    {
        List<T> questionList = new List<T>();
        List<string> storedMoves = new List<string>();
        for (int i = 0, cnt = variationList.Count; i < cnt; i++)
        {
            var variation = variationList[i];
            if (variation.gameObject.activeSelf)
            {
                var moveList = variation.MoveNames;
                if(!storedMoves.Contains(moveList) && moveList != null && moveList.Length>0)
                {
                    questionList.Add(new T
                    {
                        variationName = variation.VariationName,
                        moveNames = moveList,
                        moveNotations = variation.MoveNotations,
                        isValid = variation.IsValidAnswer
                    });
                    storedMoves.Add(moveList);
                }
            }
        }

        if (addBoardViewData)
        {
            boardViewScroller.GetBoardViewData(questionList);
        }
        return questionList;
    }

    /// <summary>
    /// Uses the same filtering as GetPuzzleVariations, but without isValid, and joins each entry's
    /// JSON with the delimiter.
    /// </summary>
    public string GetPuzzleVariationListString<T>(string delimiter) where T: BasePuzzleVariation, new()
    {
        string resultString = "";
        List<string> storedMoves = new List<string>();
        for (int i = 0, cnt = variationList.Count; i < cnt; i++)
        {
            var variation = variationList[i];
            if (variation.gameObject.activeSelf)
            {
                var moveList = variation.MoveNames;
                if(!storedMoves.Contains(moveList) && moveList != null && moveList.Length>0)
                {
                    T q = new T
                    {
                        variationName = variation.VariationName,
                        moveNames = moveList,
                        moveNotations = variation.MoveNotations
                    };
                    resultString += q.toJSON() + delimiter;
                    storedMoves.Add(moveList);
                }
            }
        }

        // With no entries the result is empty, so it is returned as is. Otherwise the trailing
        // delimiter is cut off.
        if (resultString.Length < delimiter.Length)
            return resultString;
        return resultString.Substring(0, resultString.Length-delimiter.Length);
    }

    public bool HasBoardViewData => boardViewScroller.HasBoardViewData;
    public bool HasCorrectAnswerBoardView => boardViewScroller.HasCorrectAnswerBoardView;
    
    public string GetCorrectAnswerBoardView()
    {
        return boardViewScroller.GetCorrectAnswerBoardView();
    }

    /// <summary>
    /// Playback is stopped on every panel before the active ones remove themselves; the entries
    /// stay in the pool for reuse.
    /// </summary>
    public void ClearAllVariations()
    {
        boardViewScroller.ClearAll();
        StopAllOtherVariations(null);
        for (int i = 0, cnt = variationList.Count; i < cnt; i++)
        {
            if (variationList[i].gameObject.activeSelf)
            {
                variationList[i].RemoveMe();
            }
        }
    }

    public bool HasAnyVariation
    {
        get
        {
            for (int i = 0, cnt = variationList.Count; i < cnt; i++)
            {
                if (variationList[i].gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }
    }
    
    /// <summary>
    /// True when any active panel reports IsSaved as false.
    /// </summary>
    public bool HasAnyUnsavedVariation
    {
        get
        {
            for (int i = 0, cnt = variationList.Count; i < cnt; i++)
            {
                if (variationList[i].gameObject.activeSelf && !variationList[i].IsSaved)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The jump to the bottom waits 0.1 seconds, so it lands after RecordMove has added the move
    /// rather than before.
    /// </summary>
    private void scrollDown()
    {
        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            scroller.verticalNormalizedPosition = 0;
        });
    }
}
