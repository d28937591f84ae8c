using System.Collections.Generic;

namespace Messages
{
    // Class to request for all completed and open puzzle list.
    public class CompletedPuzzleListRequest : BaseMessage
    {
        public long latestCompletedTime { get; set; }

        public CompletedPuzzleListRequest() : base(-1, 1, "", 1300006)
        {
        }
    }

    // Class to receive all completed and open puzzle list.
    public class CompletedPuzzleListResponse : BaseMessage
    {
        public List<PuzzleLink> puzzleList { get; set; }

        public CompletedPuzzleListResponse() : base(-1, 1, "", 1300007)
        {
        }
    }

    // Class to contain an individual puzzle's answer, each solved by a player.
    public class PlayerPuzzle : BaseSolvePlayer
    {
        public List<PuzzleVariation> wrongAttempts { get; set; }
        public List<PuzzleVariation> submittedVariations { get; set; }

        public PlayerPuzzle() : base(-1, 1, "", 1300014)
        {
        }
    }

    // Class to send request to start discussion on a solved puzzle.
    public class DiscussPuzzleRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public DiscussPuzzleRequest() : base(-1, 1, "", 1300016)
        {
        }
    }

    // Class to receive all the submitted variation and its submitted players, along with puzzle info.
    public class DiscussPuzzleResponse : BaseMessage
    {
        public PuzzleLink puzzleLink { get; set; }
        public List<SubmittedPuzzleVariation> submittedVariations { get; set; }
        public List<PlayerPuzzle> participants { get; set; }

        public DiscussPuzzleResponse() : base(-1, 1, "", 1300017)
        {
        }
    }

    // Class to request to end the discussion on a specified puzzle.
    public class EndDiscussionRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public EndDiscussionRequest() : base(-1, 1, "", 1300024)
        {
        }
    }

    // Class to send ent puzzle discussion response.
    public class EndDiscussionResponse : BaseMessage
    {
        public long puzzleId { get; set; }

        public EndDiscussionResponse() : base(-1, 1, "", 1300025)
        {
        }
    }

    // Class to indicate a new solution added by a user.
    public class NewPuzzleSubmission : BaseMessage
    {
        public long puzzleId { get; set; }

        public NewPuzzleSubmission() : base(-1, 1, "", 1300027)
        {
        }
    }
}

namespace Messages
{
    // Class to contain all information about an admin's main puzzle.
    public class Puzzle : BaseMessage
    {
        public long puzzleId { get; set; }
        public int institutionId { get; set; }
        public int difficulty { get; set; }
        public bool isWhiteToPlay { get; set; }
        public int result { get; set; }
        public int moveCount { get; set; }
        public string description { get; set; }
        public string fen { get; set; }

        public PlayerPuzzle owner { get; set; }
        public List<PuzzleVariation> actualSolutions { get; set; }

        public Puzzle() : base(-1, 1, "", 1300001)
        {
        }
    }
}

namespace Messages
{
    // Class used to list the puzzles.
    public class PuzzleLink : BaseMessage
    {
        public Puzzle puzzle { get; set; }
        public int status { get; set; }
        public long timeElapsed { get; set; }
        public long expiryTime { get; set; }
        public long completedTime { get; set; }
        public int totalParticipants { get; set; }
        public int solvingParticipants { get; set; }

        public PuzzleLink() : base(-1, 1, "", 1300003)
        {
        }
    }

    // Class to contain a chat message in puzzle discussion.
    public class PuzzleChat : BaseDiscussionChat
    {
        public PlayerPuzzle chatOwner { get; set; }
        public PuzzleVariation variation { get; set; }

        public PuzzleChat() : base(-1, 1, "", 1300019)
        {
        }
    }

    // Class to contain a chat message list of a perticular chat.
    public class PuzzleChatList : BaseMessage
    {
        public List<PuzzleChat> chatList { get; set; }

        public PuzzleChatList() : base(-1, 1, "", 1300020)
        {
        }
    }

    // Class to request for all puzzle list after a certain timestamp.
    public class PuzzleListRequest : BaseMessage
    {
        public long latestStoredPuzzleId { get; set; }

        public PuzzleListRequest() : base(-1, 1, "", 1300004)
        {
        }
    }

    // Class to receive all puzzle list after a certain timestamp.
    public class PuzzleListResponse : BaseMessage
    {
        public List<PuzzleLink> puzzleList { get; set; }

        public PuzzleListResponse() : base(-1, 1, "", 1300005)
        {
        }
    }

    // Class to contain list of everyone's solution in a puzzle discussion.
    public class PuzzleParticipants : BaseMessage
    {
        public List<PlayerPuzzle> participants { get; set; }

        public PuzzleParticipants() : base(-1, 1, "", 1300018)
        {
        }
    }

    // Class to contain the important fields of a puzzle variation.
    public class PuzzleVariation : BasePuzzleVariation
    {
        public PuzzleVariation() : base(-1, 1, "", 1300002)
        {
        }
    }

    // Class to request for a particular puzzle and all of the submitted variations.
    public class PuzzleVariationSubmitRequest : BaseMessage
    {
        public long puzzleId { get; set; }
        public List<PuzzleVariation> solutions { get; set; }
        public int submitType { get; set; }

        public PuzzleVariationSubmitRequest() : base(-1, 1, "", 1300010)
        {
        }
    }

    // Class to receive a particular puzzle and all of the submitted variations.
    public class PuzzleVariationSubmitResponse : BaseMessage
    {
        public int submitType { get; set; }
        public PuzzleLink puzzleLink { get; set; }

        public PuzzleVariationSubmitResponse() : base(-1, 1, "", 1300011)
        {
        }
    }

    // Class to send a puzzle discussion chat.
    public class SendPuzzleChat : BaseMessage
    {
        public long puzzleId { get; set; }
        public string chatMessage { get; set; }
        public long replyChatId { get; set; }

        public SendPuzzleChat() : base(-1, 1, "", 1300021)
        {
        }
    }

    // Class to send a puzzle discussion chat variation.
    public class SendPuzzleChatVariation : BaseMessage
    {
        public long puzzleId { get; set; }
        public PuzzleVariation variation { get; set; }
        public long replyChatId { get; set; }

        public SendPuzzleChatVariation() : base(-1, 1, "", 1300022)
        {
        }
    }

    // Class to request for a particular puzzle and all variations.
    public class SolvePuzzleRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public SolvePuzzleRequest() : base(-1, 1, "", 1300008)
        {
        }
    }

    // Class to receive a particular puzzle and all variations.
    public class SolvePuzzleResponse : BaseMessage
    {
        public long puzzleId { get; set; }
        public List<PuzzleVariation> variations { get; set; }

        public SolvePuzzleResponse() : base(-1, 1, "", 1300009)
        {
        }
    }

    // Class to send messages regarding starting discussion of a puzzle.
    public class StartPuzzleDiscussionRequest : BaseMessage
    {
        public long puzzleId { get; set; }

        public StartPuzzleDiscussionRequest() : base(-1, 1, "", 1300023)
        {
        }
    }

    // Class to contain the important fields of a submitted puzzle variation.
    public class SubmittedPuzzleVariation : BaseMessage
    {
        public PuzzleVariation variation { get; set; }
        public List<long> submittedPlayers { get; set; }

        public SubmittedPuzzleVariation() : base(-1, 1, "", 1300015)
        {
        }
    }

    // Class to validate a move with best move during discussion start phase.
    public class ValidatePuzzleMove : BaseMessage
    {
        public long puzzleId { get; set; }
        public PuzzleVariation puzzleVariation { get; set; }

        public ValidatePuzzleMove() : base(-1, 1, "", 1300026)
        {
        }
    }

    // Class to contain result of ValidatePuzzleMove.
    public class ValidatePuzzleMoveResponse : BaseMessage
    {
        public long puzzleId { get; set; }
        public string bestMove { get; set; }
        public bool isValid { get; set; }

        public ValidatePuzzleMoveResponse() : base(-1, 1, "", 1300028)
        {
        }
    }
}

namespace Messages
{
    // Class to contain important message fields of puzzles submitted by a player
    public class PostPuzzle : BaseMessage
    {
        public Puzzle puzzle { get; set; }
        public List<long> selectedGroupIds { get; set; }
        public List<long> selectedPlayerIds { get; set; }

        public PostPuzzle() : base(-1, 1, "", 1300012)
        {
        }
    }

    // Class to contain important message fields of a puzzle answer.
    public class PostPuzzleResponse : BaseMessage
    {
        public PuzzleLink puzzleLink { get; set; }

        public PostPuzzleResponse() : base(-1, 1, "", 1300013)
        {
        }
    }
}
