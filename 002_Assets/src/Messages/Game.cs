namespace Messages
{
    using System;
    using System.Collections.Generic;

    public class BoardSetup : BaseGameMessage
    {
        public String initialFen { get; set; }

        public int gameVariation { get; set; }

        public int gameSubVariation { get; set; }

        public long gameTime { get; set; }

        public long incrementTime { get; set; }

        public bool isMyColorWhite { get; set; }

        public bool amIActive { get; set; }

        public bool isMoveTimeConsidered { get; set; } 

        public BoardSetup()
       : base(-1, 1, "", 1400002)
{
 	
}
    }

    public class ChatVoteRequest : BaseGameMessage
    {
        public int chatId { get; set; }

        public bool vote { get; set; }

        public ChatVoteRequest()
       : base(-1, 1, "", 1400015)
        {

        }
    }

    public class ChatVoteResponse : BaseGameMessage
    {
        public int chatId { get; set; }

        public List<long> votedPlayers { get; set; }

        public ChatVoteResponse()
       : base(-1, 1, "", 1400016)
        {

        }
    }

    public class CurrentBoardState : BaseGameMessage
    {
        public String moveList { get; set; }

        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }

        public CurrentBoardState()
       : base(-1, 1, "", 1400005)
        {

        }
    }

    public class GameChat : BaseGameMessage
    {
        public int chatId { get; set; }

        public long teamId { get; set; }

        public int chatType { get; set; }

        public PlayerGame chatOwner { get; set; }

        public bool canVote { get; set; }

        public String moveNames { get; set; }

        // for sample answer
        public String moveNotations { get; set; }

        public String chatMessage { get; set; }

        public List<long> votedPlayers { get; set; }

        public long voteExpiry { get; set; }

        public String replyPlayerName { get; set; }

        public String replyText { get; set; }

        public int replyChatId { get; set; }

        // this indicates the move where the move suggestion was started - used in clock after it is expired, as the
        // current move may be different by then
        // in teacher coaching, this tells what is the move no of the start actually played in the game (12 Bb2, 12...c5)
        public int startingMoveNumber { get; set; }

        // again, for very unique situations, used in teacher coaching
        // 12 Bb2, 12...c5 vs 12... c5, 13 Bb2 - when the game moves ahead if the move suggestions were underway
        // we need this to know if it was from white's perspective or black's
        public bool isWhiteMove { get; set; }

        public long sentTime { get; set; }

        public GameChat()
       : base(-1, 1, "", 1400014)
        {

        }
    }

    public class GameChatList : BaseGameMessage
    {
        public List<GameChat> chatList { get; set; }

        public GameChatList()
       : base(-1, 1, "", 1400013)
        {

        }
    }

    public class GameEnd : BaseGameMessage
    {
        public long winnerId { get; set; }

        public int winState { get; set; }

        public int winType { get; set; }

        public int winnerTeamRating { get; set; }

        public int loserTeamRating { get; set; }

        public String gameEndDate { get; set; }

        public List<long> moveTimeList { get; set; }

        public GameEnd()
       : base(-1, 1, "", 1400017)
        {

        }
    }

    public class GameEndRequest : BaseGameMessage
    {
        public long teamId { get; set; }
        
        // 0 draw, 3 - resignation, 4 - agreemnt between two teams
        public int requestType { get; set; }
        public GameEndRequest()
       : base(-1, 1, "", 1400008)
        {

        }
    }

    public class GameEndResponse : BaseGameMessage
    {
        public long teamId { get; set; }
        public bool acceptType { get; set; }

        public GameEndResponse()
       : base(-1, 1, "", 1400009)
        {

        }
    }

    public class GameStart : BaseGameMessage
    {
        public int gameType { get; set; }

        public int computerLevel { get; set; }

        public int maxPlayersInMyTeam { get; set; }

        public string name { get; set; }

        public GameStart()
       : base(-1, 1, "", 1400001)
        {

        }
    }

    public class LobbyRequest : BaseGameMessage
    {
        public LobbyRequest()
       : base(-1, 1, "", 1400019)
        {

        }
    }

    public class LobbyResponse : BaseGameMessage
    {
        public bool success { get; set; }
        public LobbyResponse()
       : base(-1, 1, "", 1400020)
        {

        }
    }

    public class MakeMoveRequest : BaseGameMessage
    {
        public long teamId { get; set; }
        public String moveName { get; set; }
       
        public MakeMoveRequest()
       : base(-1, 1, "", 1400006)
        {

        }
    }

    public class MakeMoveResponse : BaseGameMessage
    {
        public long teamId { get; set; }
        public String moveName { get; set; }

        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }
        
        public MakeMoveResponse()
       : base(-1, 1, "", 1400007)
        {

        }
    }

    public class PlayerGame : BasePlayer
    {
        public long boardId { get; set; }

        public PlayerGame()
       : base(-1, 1, "", 1400004)
        {

        }
    }

    public class PlayerJoin : BaseGameMessage
    {

        public PlayerJoin()
       : base(-1, 1, "", 1400018)
        {

        }
    }

    public class PlayerJoinFailure : BaseMessage
    {
        public PlayerJoinFailure()
       : base(-1, 1, "", 1400021)
        {

        }
    }

    public class PlayerList : BaseGameMessage
    {
        public long whiteTeamId { get; set; }
        public List<PlayerGame> whiteTeamPlayers { get; set; }

        public long blackTeamId { get; set; }
        public List<PlayerGame> blackTeamPlayers { get; set; }

        public PlayerList()
       : base(-1, 1, "", 1400003)
        {

        }
    }

    public class SendGameChat : BaseGameMessage
    {
        public long teamId { get; set; }

        public String chatMessage { get; set; }

        // this is required to reply/link to pre-existing chats - for this, replyPlayerName
        // and replyText is not required as it is already attached to the chat (in database)
        public int replyChatId { get; set; }

        public SendGameChat()
       : base(-1, 1, "", 1400012)
        {

        }
    }

    public class SendGameEndSuggestion : BaseGameMessage
    {
        public long teamId { get; set; }
        // 0 draw, 3 - resignation, 4 - agreemnt between two teams
        public int endType { get; set; }

        public SendGameEndSuggestion()
       : base(-1, 1, "", 1400011)
        {

        }
    }

    // like a chat message, but part of moveNames will be bold, 
    // which the receiver can evaluate before choosing accept or decline
    public class SendMoveSuggestion : BaseGameMessage
    {
        public long teamId { get; set; }
        public bool canVote { get; set; }
        public int replyChatId { get; set; }

        public String moveNames { get; set; }

        // for sample answer
        public String moveNotations { get; set; } // only name and notations will be formatted with bold 
        // and fancy through java script by client
                                                  // others will be text sent directly
        public int startingMoveNumber { get; set; }

        // again, for very unique situations, used in teacher coaching
        // 12 Bb2, 12...c5 vs 12... c5, 13 Bb2 - when the game moves ahead if the move suggestions were underway
        // we need this to know if it was from white's perspective or black's
        public bool isWhiteMove { get; set; }

        public SendMoveSuggestion()
       : base(-1, 1, "", 1400010)
        {

        }
    }

    public class TimeSync : BaseGameMessage
    {
        // if isWhite to play, the client timer will count down for whiteTimeRemaining
        // else their timer will count down for blackTimeRemaining
        // probably not good practice as a generic message - but ok for minimizing costs
        // & since this message is supposed to be sent only for completed games
        public bool isWhiteToPlay { get; set; }
      
        public long whiteTimeRemaining { get; set; }
        public long blackTimeRemaining { get; set; }

        public TimeSync()
       : base(-1, 1, "", 1400025)
        {

        }
    }

    // added to support the launcher screen in UI, before entering the actual board
    public class TournamentGameInfo : BaseMessage
    {
        public long tID { get; set; }
        public string name { get; set; }
        public int roundNo { get; set; }
        public int tableNo { get; set; }
        public string categoryName { get; set; }
        public int totalRounds { get; set; }
        public string startDate { get; set; }
        public bool videoEnabled { get; set; }

        public TournamentGameInfo()
       : base(-1, 1, "", 1400024)
        {

        }
    }

    public class UnwatchWar : BaseGameMessage
    {
        public UnwatchWar()
       : base(-1, 1, "", 1400023)
        {

        }
    }

    // added to support TV type observer view
    public class WatchWar : BaseGameMessage
    {
        public WatchWar()
       : base(-1, 1, "", 1400022)
        {

        }
    }

}
