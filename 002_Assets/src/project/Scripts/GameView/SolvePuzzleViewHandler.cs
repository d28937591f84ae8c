/*
 * Sets up the game table for solving a puzzle once the board is ready, then passes the board's
 * move events to a PuzzleSolver and sends the solver's submit and save clicks to the server as
 * requests. BoardIsReady must run first. It fills the puzzle and puzzleSolver fields, which
 * RecordMove, AutoCallRemoveLastMove, AutoStopMovePlay and sendVariations use without a null
 * check. Variations saved earlier arrive in the scene load data under "PuzzleStart" and go back
 * into the solver. Going back with unsaved variations asks for confirmation before the scene
 * switches to the puzzle list.
 */
using System;
using System.Collections.Generic;
using Messages;

/// <summary>
/// Game table of a puzzle being solved: the puzzle's board and the puzzle solver, where the player records, saves
/// and submits the variations.
/// </summary>
public class SolvePuzzleViewHandler : BasePuzzleViewHandler
{
    private PuzzleSolver puzzleSolver;
    private Puzzle puzzle;

    public override void BoardIsReady()
    {
        base.BoardIsReady();

        puzzle = GameTableController.Instance.PuzzleQuestion;
        // A cast, so an entry of another type under "PuzzleStart" throws InvalidCastException
        // here, before any of the board setup below runs.
        SolvePuzzleResponse solvePuzzle = (SolvePuzzleResponse)sceneLoadData["PuzzleStart"];

        Board.Instance.HideBothTimers();
        Board.Instance.IsRecording = true;
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        Board.Instance.ShowPuzzleQuestion(puzzle);
        Board.Instance.SetupInitialBoard(puzzle.fen, puzzle.isWhiteToPlay, 0);
        // The FEN is split into its fields by ValueConstants.SPACE_SPLIT_OPTION, and empty entries
        // are dropped so that repeated separators don't yield empty fields.
        Board.Instance.setupBoard(puzzle.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true, true);

        puzzleSolver = PrefabHandler.Instance.getNewPrefab<PuzzleSolver>(layer2.transform, true);
        puzzleSolver.SetAsPuzzleSolver();
        puzzleSolver.SetPuzzleQuestion(puzzle);
        puzzleSolver.SetCallbacks(onSubmitClick, onSaveClick);
        // Without saved variations the solver starts with none.
        if (solvePuzzle.variations != null)
        {
            //Saved data
            puzzleSolver.SetSavedData(solvePuzzle.variations, 2);
        }
    }

    public override void RecordMove(List<string[]> recordList)
    {
        puzzleSolver.RecordMove(recordList, true);
    }

    public override void AutoCallRemoveLastMove()
    {
        puzzleSolver.AutoCallRemoveLastMove();
    }

    public override void AutoStopMovePlay()
    {
        puzzleSolver.StopAllOtherVariations(null);
    }

    public override void OnValidatePuzzleMoveResponse(ValidatePuzzleMoveResponse moveResponse)
    {
        // Responses for another puzzle are ignored, and so is any response that arrives before
        // BoardIsReady has set puzzle.
        if (puzzle != null && moveResponse.puzzleId == puzzle.puzzleId)
        {
            puzzleSolver.IsValidAnswer = moveResponse.isValid;
        }
    }

    public override void OnBackButtonClicked()
    {
        if (puzzleSolver != null && puzzleSolver.HasAnyUnsavedVariation)
        {
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1, true);
            confirmationPopup.SetMessage("Confirm?", "You will lose all the unsaved variations.\nAre you sure you want to go back?");
            // The first callback hides the popup and then leaves; the second only hides it, which
            // keeps the player on the table.
            confirmationPopup.SetCallback(() =>
            {
                confirmationPopup.hidePopup();
                goToPuzzleList();
            }, confirmationPopup.hidePopup);
            confirmationPopup.showPopup();
        }
        else
        {
            goToPuzzleList();
        }
    }

    private void goToPuzzleList()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
        Scene0Controller.SwitchScene(3, data);
    }

    private void onSubmitClick(object puzzleVariationList)
    {
        // The solver hands the list over as object, so the cast throws if it passes anything other
        // than a List<PuzzleVariation>.
        sendVariations((List<PuzzleVariation>)puzzleVariationList, (int)MessageDataConstants.PuzzleVariationSubmitType.Submit);
    }

    private void onSaveClick(object puzzleVariationList)
    {
        sendVariations((List<PuzzleVariation>)puzzleVariationList, (int)MessageDataConstants.PuzzleVariationSubmitType.Save);
    }

    private void sendVariations(List<PuzzleVariation> variationList, int submitType)
    {
        // Submit and save share this request and differ only in submitType, the enum value cast to
        // int.
        PuzzleVariationSubmitRequest submitRequest = new PuzzleVariationSubmitRequest();
        submitRequest.puzzleId = puzzle.puzzleId;
        submitRequest.solutions = variationList;
        submitRequest.submitType = submitType;
        MessageHandler.Instance.SendMessage(submitRequest, true);
    }
}
