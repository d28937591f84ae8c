/*
 * Lets the user build a chess puzzle, record its solution variations, and then either post it to
 * chosen players and groups or upload it to an admin server. BoardIsReady must run first: it
 * creates the menu, creator and solver panels and wires their callbacks, and every later method
 * relies on them. The creator panel hands control to showPuzzleSolverView. The solver panel calls
 * onSubmitClick or onUploadAsSystemPuzzle. All of these fill the single shared postPuzzle object,
 * and isPuzzleSolverView decides what the back button does.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using Newtonsoft.Json;

public class CreatePuzzleViewHandler : BasePuzzleViewHandler
{
    /// <summary>
    /// Both panels are created in BoardIsReady, so they are null until the board is ready.
    /// </summary>
    PuzzleCreator puzzleCreator;
    PuzzleSolver puzzleSolver;
    bool isPuzzleSolverView;
    
    /// <summary>
    /// This one request object is handed to the creator panel, shown to the solver, and finally
    /// sent or uploaded, so state builds up in it across the whole flow.
    /// </summary>
    private Messages.PostPuzzle postPuzzle;
    /// <summary>
    /// Holds the panels in creator-then-solver order; the slide helpers move between them by target
    /// transform.
    /// </summary>
    private List<UnityEngine.Transform> viewList = new List<UnityEngine.Transform>();
    private TopRightMenuButton topRightMenu;
    /// <summary>
    /// Set only by a successful OnPGNData and cleared by showPuzzleCreatorView;
    /// showPuzzleSolverView reads it to preload saved course answers.
    /// </summary>
    private PGNLinkData loadedData;

    /// <summary>
    /// Creates the nested puzzle and lists up front so later steps can assign to or add into them
    /// without null checks; selectedPlayerIds is created later, in onSubmitClick.
    /// </summary>
    public CreatePuzzleViewHandler() : base()
    {
        postPuzzle = new PostPuzzle();
        postPuzzle.puzzle = new Messages.Puzzle();
        postPuzzle.selectedGroupIds = new List<long>();
        postPuzzle.puzzle.actualSolutions = new List<Messages.PuzzleVariation>();
    }

    public override void BoardIsReady()
    {
        base.BoardIsReady();

        Board.Instance.HideBothTimers();

        Board.Instance.IsRecording = true;
        // Keeps the creator's side-to-move setting in step with the board whenever the board's
        // colour changes.
        Board.Instance.MoveColorChangedCallback = () => 
        {
            puzzleCreator.OnWhomToPlayChanged(Board.Instance.AmIWhite);
        };

        topRightMenu = PrefabHandler.Instance.getNewPrefab<TopRightMenuButton>(layer1.transform, true);
        
        puzzleCreator = PrefabHandler.Instance.getNewPrefab<PuzzleCreator>(layer2.transform, true);
        puzzleSolver = PrefabHandler.Instance.getNewPrefab<PuzzleSolver>(layer2.transform, true);
        // Hands over the shared request plus the callbacks for switching to solver mode and for
        // submitting.
        puzzleCreator.SetData(postPuzzle, showPuzzleSolverView, onSubmitClick);

        puzzleSolver.SetAsPuzzleUploader();
        // The middle callback is deliberately passed as null.
        puzzleSolver.SetCallbacks(onSubmitClick, null, onUploadAsSystemPuzzle);

        viewList.Add(puzzleCreator.transform);
        viewList.Add(puzzleSolver.transform);

        // The first display is not animated.
        showPuzzleCreatorView(true);
        GameTableController.Instance.ShowUploadGamesMenuPopup(false);
    }

    public override void OnPGNData(PGNLinkData pgnData)
    {
        // The FEN is split on spaces with empty entries dropped; a non-empty string returned from
        // setupBoard is treated as an error message for the user.
        string chessClockTime = Board.Instance.setupBoard(pgnData.FEN.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true, true);
        // This runs before loadedData is assigned because showPuzzleCreatorView resets loadedData
        // to null.
        showPuzzleCreatorView(false);

        if (chessClockTime != null && chessClockTime.Length > 0)
        {
            InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            information.SetMessage("Error", chessClockTime, "Okay");
            information.showPopup(0);
        }
        else
        {
            loadedData = pgnData;
            puzzleCreator.SetSolverData(loadedData.IsWhiteToPlay, loadedData.ResultText, loadedData.TotalMovesMade, "Normal");
            
            // A busy cursor covers the half-second delay before the creator's solve action is
            // triggered automatically.
            PopupLayer.Instance.ShowBusyCursor(1, 0);
            Scene0Controller.Instance.CallAfterDelay(0.5f, ()=>
            {
                puzzleCreator.OnSolveClick();
                PopupLayer.Instance.HideBusyCursor(0);
            });
        }
    }

    private void showPuzzleCreatorView(bool slideAnimate)
    {
        // Returning to the creator discards any loaded game, so course answers are not replayed
        // into a later solver session.
        loadedData = null;
        isPuzzleSolverView = false;
        topRightMenu.gameObject.SetActive(true);
        
        Board.Instance.SelectedPawn = null;
        Board.Instance.HidePuzzleQuestion();
        Board.Instance.FreeMovement = true;
        Board.Instance.SetPuzzleCreatorView();

        if (GlobalData.Instance.IsLandscape)
            ViewUtils.SlidePanelsVertically(viewList, puzzleCreator.transform, slideAnimate);
        else
            ViewUtils.SlidePanels(viewList, puzzleCreator.transform, slideAnimate);
    }

    private void showPuzzleSolverView(string[] currentFen)
    {
        isPuzzleSolverView = true;
        topRightMenu.gameObject.SetActive(false);
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();

        // The method expects at least one FEN part. For example, ["8/8/8/8/8/8/8/8", "w", "-"]
        // joins to "8/8/8/8/8/8/8/8 w -".
        string fenString = currentFen[0];
        for (int i = 1; i < currentFen.Length; i++)
            fenString += " " + currentFen[i];

        puzzleSolver.SetPuzzleQuestion(postPuzzle.puzzle);
        Board.Instance.ShowPuzzleQuestion(postPuzzle.puzzle);
        // The joined FEN becomes the initial board, and the parts array then sets the live
        // position.
        Board.Instance.SetupInitialBoard(fenString, Board.Instance.AmIWhite);
        Board.Instance.setupBoard(currentFen, true, true);

        if (GlobalData.Instance.IsLandscape)
            ViewUtils.SlidePanelsVertically(viewList, puzzleSolver.transform, true);
        else
            ViewUtils.SlidePanels(viewList, puzzleSolver.transform, true);

        // Saved answers are preloaded only when the position came from OnPGNData and that data
        // carries at least one course answer.
        if (loadedData != null && loadedData.CourseAnswers.Count > 0)
        {
            puzzleSolver.SetSavedData<BasePuzzleVariation>(loadedData.CourseAnswers, (int)PuzzleSolver.PuzzleMode.CoursePuzzle, fenString);
        }
    }
    
    public override void RecordMove(List<string[]> recordList)
    {
        puzzleSolver.RecordMove(recordList, false);
    }

    public override void AutoStopMovePlay()
    {
        puzzleSolver.StopAllOtherVariations(null);
    }

    public override void OnTopRightMenuClick()
    {
        GameTableController.Instance.ShowUploadGamesMenuPopup(false);
    }
    
    public override void OnBackButtonClicked()
    {
        // In solver mode the first press returns to the creator, asking for confirmation first
        // when variations would be lost; in creator mode it leaves for the my-puzzles list.
        if (isPuzzleSolverView)
        {
            if (puzzleSolver.HasAnyVariation)
            {
                ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1, true);
                confirmationPopup.SetMessage("Confirm?", "You will lose all the variations.\nAre you sure you want to go back?");
                confirmationPopup.SetCallback(()=>
                {
                    puzzleSolver.ClearAllVariations();
                    // The board is reset with an empty FEN part list before the creator view is
                    // shown again.
                    Board.Instance.setupBoard(new string[0], true, true);
                    showPuzzleCreatorView(true);
                    confirmationPopup.hidePopup();
                }, confirmationPopup.hidePopup);
                confirmationPopup.showPopup();
            }
            else
            {
                Board.Instance.setupBoard(new string[0], true, true);
                showPuzzleCreatorView(true);
            }
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
            // Scene 3 is opened with a payload asking it to show the user's own puzzles.
            Scene0Controller.SwitchScene(3, data);
        }
    }

    private void onSubmitClick(object puzzleVariationList)
    {
        // The argument must be a List<PuzzleVariation>; any other type throws an
        // InvalidCastException here.
        postPuzzle.puzzle.actualSolutions = (List<PuzzleVariation>)puzzleVariationList;
        // Fresh lists on every submit stop ids from an earlier, cancelled selection from piling
        // up.
        postPuzzle.selectedGroupIds = new List<long>();
        postPuzzle.selectedPlayerIds = new List<long>();

        PuzzleParticipantsSelectionPopup selectTopicsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsSelectionPopup>(PopupLayer.Instance.Layer2, true);
        selectTopicsPopup.SetData((returnData=>
        {
            List<GroupSelectionRow> groupList = (List<GroupSelectionRow>)returnData;
            for (int i = 0, icnt = groupList.Count; i<icnt; i++)
            {
                // A row with a player counts only as a player even if it also has a group; a row
                // with neither is skipped.
                if (groupList[i].Player != null)
                    postPuzzle.selectedPlayerIds.Add(groupList[i].Player.playerId);
                else if (groupList[i].ChatGroup != null)
                    postPuzzle.selectedGroupIds.Add(groupList[i].ChatGroup.groupId);
            }

            // The institution id is read at send time, so it reflects the current institution when
            // the user confirms.
            postPuzzle.puzzle.institutionId = GlobalData.Instance.CurrentInstitutionID;
            
            MessageHandler.Instance.SendMessage(postPuzzle, true);
        }));
        selectTopicsPopup.showPopup();
    }

    private void onUploadAsSystemPuzzle(object puzzleVariationList)
    {
        PopupLayer.Instance.ShowBusyCursor(1, 0);
        
        postPuzzle.puzzle.actualSolutions = (List<PuzzleVariation>)puzzleVariationList;
        // Each variation is flattened to three string fields and the list is sent as one JSON
        // string, for example [{"variationName":"Main","moveNames":"...","moveNotations":"..."}].
        List<Dictionary<string, string>> solution = new List<Dictionary<string, string>>();
        for (int i = 0, icnt = postPuzzle.puzzle.actualSolutions.Count; i < icnt; i++)
        {
            Dictionary<string, string> ans = new Dictionary<string, string>();
            ans.Add("variationName", postPuzzle.puzzle.actualSolutions[i].variationName);
            ans.Add("moveNames", postPuzzle.puzzle.actualSolutions[i].moveNames);
            ans.Add("moveNotations", postPuzzle.puzzle.actualSolutions[i].moveNotations);
            solution.Add(ans);
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fen", postPuzzle.puzzle.fen);
        parameters.Add("moveCount", postPuzzle.puzzle.moveCount);
        parameters.Add("result", postPuzzle.puzzle.result);
        parameters.Add("isWhiteToPlay", postPuzzle.puzzle.isWhiteToPlay);
        parameters.Add("difficulty", postPuzzle.puzzle.difficulty);
        parameters.Add("solutions", JsonConvert.SerializeObject(solution));

        // The admin host comes from config when present; otherwise a built-in default host is
        // used.
        string adminServer = GlobalData.Instance.HasConfigValue("adminServer") ? GlobalData.Instance.GetConfigValue("adminServer") : "203.0.113.22:9090";
        HTTPCall.Instance.MakeHTTPCall(parameters, "http://" + adminServer + "/admin-module/savePuzzle", (result) =>
        {
            // A null or empty reply means success. Any reply text is shown to the user inside the
            // failure message.
            if (result == null || result.ToString().Length == 0)
            {
                InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                information.SetMessage("Success", "Puzzle uploaded successfully.\nYou can upload another puzzle.", "Okay");
                information.SetCallback(()=>
                {
                    // After a successful upload the variations and pieces are cleared so the
                    // creator starts fresh for another puzzle.
                    puzzleSolver.ClearAllVariations();
                    Board.Instance.clearAllPawns();
                    showPuzzleCreatorView(true);
                    information.hidePopup();
                });
                information.showPopup();
            }
            else
            {
                InformationPopup information = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                information.SetMessage("Failure", "Couldn't upload the puzzle. Send this screenshot to support@puzzleboard.example !!\n" + result, "Okay");
                information.showPopup();
            }
            
            // The busy cursor shown at the start is hidden here in both branches, since it stays
            // up until the HTTP callback runs.
            PopupLayer.Instance.HideBusyCursor(0);
        });
    }
}
