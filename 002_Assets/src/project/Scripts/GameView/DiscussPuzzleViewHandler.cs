/*
 * Runs the game table for discussing a puzzle. The DiscussPuzzleResponse in the scene load data is
 * read once and supplies the puzzle, its participants and its submitted variations. The board
 * shows the puzzle position, and moves are recorded as variations for the discussion chat instead
 * of being played. Chat, participant and submission messages are matched against the puzzle's id,
 * and the participants list is kept sorted. Both CreateOtherPeripherals and BoardIsReady load the
 * puzzle data, so either one can run first.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;

/// <summary>
/// Game table of a puzzle under discussion: the participants' submitted variations and the discussion chat,
/// where the participants chat and suggest variations until the puzzle's owner ends the discussion.
/// </summary>
public class DiscussPuzzleViewHandler : BasePuzzleViewHandler
{
    private DiscussPuzzleResponse discussResponse;
    private PuzzleRatingCalculation puzzleRatingCalculation;
    private bool isWhiteToPlay;

    #region Overriden Methods
    public override void CreateOtherPeripherals()
    {
        // Loads the puzzle data if BoardIsReady has not already done so; the chat below needs its
        // variations.
        setupPuzzleData();
        if (TeamGameChat.Instance == null)
        {
            PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform);
        }
        // The chat is created only when none exists, and then receives the submitted variations,
        // the side to move and the matched rating row.
        TeamGameChat.Instance.UpdatePuzzleSolutions(discussResponse.submittedVariations, isWhiteToPlay, puzzleRatingCalculation);
        PrefabHandler.Instance.getNewPrefab<ParticipantsButton>(layer1.transform);
    }

    public override void BoardIsReady()
    {
        base.BoardIsReady();
        setupPuzzleData();

        Puzzle puzzle = discussResponse.puzzleLink.puzzle;
        Board.Instance.HideBothTimers();
        Board.Instance.ShowPuzzleQuestion(puzzle);
        // With recording on, a move on the board becomes a variation to suggest instead of a
        // played move.
        Board.Instance.IsRecording = true;
        Board.Instance.FreeMovement = false;
        Board.Instance.RemovePuzzleCreatorView();
        Board.Instance.SetupInitialBoard(puzzle.fen, isWhiteToPlay, 0, true, false);
        Board.Instance.setupBoard(puzzle.fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true, true);

        bool isParticipant = false;
        for (int i = 0, count = discussResponse.participants.Count; i < count; i++)
        {
            if (discussResponse.participants[i].playerId == PlayerInfo.Instance.playerId)
            {
                isParticipant = true;
                Board.Instance.SetSolveStatus(discussResponse.participants[i], puzzleRatingCalculation, MessageDataConstants.CourseQuestionType.Puzzle);
                break;
            }
        }
        if (!isParticipant)
        {
            Board.Instance.ShowMeAsPuzzleOwner("Puzzle Owner");
        }
    }

    /// <summary>
    /// Left empty, so no player views are created for a discussion.
    /// </summary>
    public override void CreatePlayers()
    {
    }

    /// <summary>
    /// Uses the chat that CreateOtherPeripherals created.
    /// </summary>
    public override void RecordMove(List<string[]> recordList)
    {
        TeamGameChat.Instance.RecordMove(recordList);
    }

    public override void AutoStopMovePlay()
    {
        TeamGameChat.Instance.AutoStopMovePlay();
    }

    /// <summary>
    /// Only move names and notations are sent; the starting move number and side to move are not
    /// part of the variation.
    /// </summary>
    public override void SendMoveSuggestion(int replyChatId, string moveNames, string moveNotations, int startingMoveNumber, bool isWhiteMove)
    {
        PuzzleVariation puzzleVariation = new PuzzleVariation();
        puzzleVariation.moveNames = moveNames;
        puzzleVariation.moveNotations = moveNotations;

        SendPuzzleChatVariation sendPuzzleChatVariation = new SendPuzzleChatVariation();
        sendPuzzleChatVariation.puzzleId = discussResponse.puzzleLink.puzzle.puzzleId;
        sendPuzzleChatVariation.variation = puzzleVariation;
        sendPuzzleChatVariation.replyChatId = replyChatId;
        MessageHandler.Instance.SendMessage(sendPuzzleChatVariation, true);
    }

    public override void OnSendGameChat(string message, long chatTeamID)
    {
        SendPuzzleChat sendPuzzleChat = new SendPuzzleChat();
        sendPuzzleChat.puzzleId = discussResponse.puzzleLink.puzzle.puzzleId;
        sendPuzzleChat.chatMessage = message;
        // A plain chat message never replies to another chat.
        sendPuzzleChat.replyChatId = 0;
        MessageHandler.Instance.SendMessage(sendPuzzleChat, true);
    }

    public override void OnDiscussionChat(BaseDiscussionChat discussionChat)
    {
        // Chats for any other puzzle are ignored, including by the base handler.
        if (discussionChat.sourceID == discussResponse.puzzleLink.puzzle.puzzleId)
        {
            base.OnDiscussionChat(discussionChat);
            TeamGameChat.Instance.ReceivedDiscussionChat(discussionChat, isWhiteToPlay);
        }
    }

    public override void OnPuzzleParticipants(PuzzleParticipants participants)
    {
        base.OnPuzzleParticipants(participants);
        // The new list replaces the stored one and is sorted before an open participants popup is
        // refreshed.
        discussResponse.participants = participants.participants;
        sortPlayerData();
        if (PrefabHandler.Instance.IsOpen<PuzzleParticipantsPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>().SetData(discussResponse.participants, puzzleRatingCalculation);
        }
    }

    public override void OnNewPuzzleSubmission(NewPuzzleSubmission puzzleSubmission)
    {
        base.OnNewPuzzleSubmission(puzzleSubmission);
        // A submission for this puzzle requests the discussion data again; submissions for other
        // puzzles change nothing here.
        if (puzzleSubmission.puzzleId == discussResponse.puzzleLink.puzzle.puzzleId)
        {
            BaseController.Instance.SendPuzzleDiscussRequest(puzzleSubmission.puzzleId);
        }
    }

    public override void RequestPuzzleDiscussionEnd()
    {
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        confirmationPopup.SetMessage("Confirm?", "End Discussion?");
        // Confirming sends the end request and closes the popup; cancelling only closes it.
        confirmationPopup.SetCallback(() =>
        {
            EndDiscussionRequest endDiscussion = new EndDiscussionRequest();
            endDiscussion.puzzleId = discussResponse.puzzleLink.puzzle.puzzleId;
            MessageHandler.Instance.SendMessage(endDiscussion, true);
            confirmationPopup.hidePopup();
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup();
    }

    public override void OnBackButtonClicked()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
        // Switches to scene 3 with the puzzle list opened on the player's own puzzles.
        Scene0Controller.SwitchScene(3, data);
    }
    #endregion

    #region Participants View
    public override void ShowPuzzleParticipantsPopup()
    {
        PuzzleParticipantsPopup participantsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleParticipantsPopup>(PopupLayer.Instance.Layer2);
        participantsPopup.SlidePopup(3);
        participantsPopup.showPopup();
        participantsPopup.SetData(discussResponse.participants, puzzleRatingCalculation);
    }
    #endregion

    #region Private Methods
    private void setupPuzzleData()
    {
        // Runs once; later calls keep the first response, whose participants list
        // OnPuzzleParticipants replaces.
        if (discussResponse == null)
        {
            discussResponse = (DiscussPuzzleResponse)sceneLoadData["DiscussPuzzle"];
            isWhiteToPlay = discussResponse.puzzleLink.puzzle.isWhiteToPlay;

            //Find Puzzle Rating
            List<PuzzleRatingCalculation> puzzleRatingList = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().puzzleRating;
            // The first rating row whose difficulty level equals the puzzle's difficulty is used;
            // if none matches, puzzleRatingCalculation stays null.
            for (int count = puzzleRatingList.Count, i = 0; i < count; i++)
            {
                if (puzzleRatingList[i].difficultyLevel == discussResponse.puzzleLink.puzzle.difficulty)
                {
                    puzzleRatingCalculation = puzzleRatingList[i];
                    break;
                }
            }
            sortPlayerData();
        }
    }

    private void sortPlayerData()
    {
        // Sorts the stored list in place, so the board, chat and popup all read the same order.
        discussResponse.participants.Sort(ViewUtils.SortSolvePlayer);
    }
    #endregion
}
