namespace Messages
{
    // Values of the message fields that the server sends and receives as numbers.
    public class MessageDataConstants
    {
        // Keys of the data handed to the game table scene.
        public const string OnlineCourseTable = "OnlineCourseTable";
        public const string OnlineCourseReconTable = "OnlineCourseReconTable";

        // SingleChat.chatType, compared as numbers.
        public static class ChatType
        {
            public const int Text = (int)SingleChatType.SimpleChat;
            public const int GameLink = (int)SingleChatType.GameLink;
            public const int AcceptGame = 11;
            public const int GameLinks = 12;
        }

        // BaseGameLink.linkStatus, compared as numbers.
        public static class GameStatus
        {
            public const int Pending = (int)GameLinkStatus.Open;
            public const int ReadyToStart = (int)GameLinkStatus.GameStarted;
            public const int Running = (int)GameLinkStatus.RegClosed;
        }

        // SingleChat.chatType
        public enum SingleChatType
        {
            SimpleChat = 1,
            UserAdd = 2,
            UserRemove = 3,
            UserLeft = 4,
            ChangeGroupName = 5,
            ChangeGroupIcon = 6,
            GroupCreated = 7,
            GameLink = 9,
            GameDeleteLink = 10
        }

        // BaseGameLink.linkStatus: below 4 a request, 4 running, 5 completed, 6 and above cancelled.
        public enum GameLinkStatus
        {
            Open = 1,
            Registering = 2,
            GameStarted = 3,
            RegClosed = 4,
            Completed = 5,
            Canceled = 6
        }

        // Game template gameType: 1 one vs one, 2 team vs team, 3 one vs team, 4 team vs one.
        public enum GameType
        {
            OneVsOne = 1,
            TeamVsTeam = 2,
            OneVsTeam = 3,
            TeamVsOne = 4
        }

        public enum GameVariation
        {
            Standard = 1,
            Chess960 = 2
        }

        // Game template gameSubVariation, by duration.
        public enum GameSubVariation
        {
            Bullet = 1,
            Blitz = 2,
            Rapid = 3,
            Classic = 4,
            DailyChess = 5,
            Challenge = 6
        }

        // BaseGameLink.winTeam
        public enum WinTeam
        {
            TeamA = 1,
            TeamB = 2,
            Draw = 3
        }

        // GameEnd.winType
        public enum WinType
        {
            None = 0,
            Checkmate,
            Resign,
            Timeout,
            Stalemate,
            InsufficientPiece,
            ThreefoldRepetition,
            FiftyMoveRule,
            Agreed
        }

        // GameChat.chatType
        public enum GameChatType
        {
            Suggestion = 1,
            Draw = 2,
            Resign = 3,
            OnVacation = 4,
            Available = 5,
            SimpleChat = 6,
            MoveDisplay = 7,
            DrawAccept = 8
        }

        // BaseDiscussionChat.chatType
        public enum PuzzleChatType
        {
            Variation = 1,
            SimpleChat = 2
        }

        // Puzzle link status
        public enum PuzzleStatus
        {
            Open = 1,
            Solving = 2,
            Solved = 3,
            Discussion = 4,
            Completed = 5
        }

        // Status of a player's solution
        public enum PlayerPuzzleStatus
        {
            NotPicked = 0,
            Picked = 1,
            Submitted = 2
        }

        // submitType of a puzzle variation or course answer
        public enum PuzzleVariationSubmitType
        {
            Save = 1,
            Submit = 2
        }

        public enum PuzzleListType
        {
            MyPuzzles,
            PuzzleRequests
        }

        public enum WarsListType
        {
            MyRunningWars,
            WarRequests,
            OtherRunningWars,
            MyWarsHistory,
            UploadedWars
        }

        // Course question type: 0 to 9 questions, 10 and above games of moves, -1 not a question.
        public enum CourseQuestionType
        {
            None = -1,
            Theory = 0,
            Video = 1,
            YesNo = 2,
            MultipleChoice = 3,
            WriteNotation = 4,
            MarkOnBoard = 5,
            IdentifyChessmen = 6,
            MoveSingleSide = 7,
            IdentifyBoardAfterMoves = 8,
            RelativeValueOfChessmen = 9,
            Puzzle = 10,
            Analysis = 11
        }

        // fileType of a course node: 0 folder, 1 file.
        public enum DBFileType
        {
            Folder = 0,
            File = 1,
            CourseQuestion = 2
        }

        // PairingData.gameStatus: 2 team A won, 3 team B won.
        public enum PairingLinkStatus
        {
            NotStarted = 0,
            Running = 1,
            Draw = 4
        }

        // OnlineScheduleListItem.status
        public enum CoachingSession
        {
            Scheduled,
            Completed
        }

        // UpdateProfileResponse.status
        public enum UpdateProfileResponse
        {
            Success = 0,
            EmailExists,
            MobileNumberExists,
            InvalidDOB
        }

        // PlayerInfo.userType: 1 a player or student, above 1 coaches.
        public enum UserType
        {
            General = 1,
            Student = General,
            Coach = 2,
            Admin = 3
        }

        public enum MenuList
        {
            Profile,
            GoPremium,
            MyWars,
            Leaderboard,
            Statistics,
            Academies,
            Members,
            Friends,
            Tutorial,
            Settings,
            RateUs,
            AppInfo,
            Support,
            Logout
        }
    }
}
