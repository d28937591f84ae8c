using System;
using System.Collections.Generic;
using Messages;

namespace Messages
{
    public class AcceptGame : BaseMessage
    {
        /**
         * This is the id of the link between the gamelinkid and the userid that needs to be deleted
         * from the GameLinkJoinRequestsTable.
         */
        public long gameLinkId { get; set; }

        /**
        * This boolean is true if the player has accepted to join team A, if not then
        * false and joins Team B.
        */
        public bool joinTeamA { get; set; }

        public AcceptGame()

        : base(-1, 1, "", 1500007)
        {
        }
    }

    public class AcceptGameResponse : BaseMessage
    {
        /**
        * This is the id of game link.
       */
        public long gameLinkId { get; set; }

        /**
        * This is a list containing the players in teamA with their userIds.
        */
        public List<PlayerGameLobby> teamAPlayers { get; set; }

        /**
        * This is a list containing the players in teamB with their userIds.
        */
        public List<PlayerGameLobby> teamBPlayers { get; set; }

        /**
         * This number determines whether the juncture has become active, pending, or deleted.
         */
        public int linkStatus { get; set; }

        /**
        * This tells the time the player was moved to the lobby.
        */
        public Int64 acceptTime { get; set; }

        public AcceptGameResponse()
     : base(-1, 1, "", 1500008)
        {

        }
    }

    public class AllMyTmtGamesRequest : BaseMessage
    {
        public long tID { get; set; }

        public AllMyTmtGamesRequest()
       : base(-1, 1, "", 1500016)
        {
                
        }
    }

    public class AllMyTmtGamesResponse : BaseMessage
    {
        public long tID { get; set; }
        public List<CompletedGameInfoResponse> myGamesList { get; set; }

        public AllMyTmtGamesResponse()
       : base(-1, 1, "", 1500017)
        {

        }
    }

    public class AllTmtRoundGamesRequest : BaseMessage
    {
        public long tID { get; set; }
        public int round { get; set; }

        public AllTmtRoundGamesRequest()
       : base(-1, 1, "", 1500018)
        {

        }
    }

    public class AllTmtRoundGamesResponse : BaseMessage
    {
        public long tID { get; set; }
        public int round { get; set; }
        public List<CompletedGameInfoResponse> gamesList { get; set; }

        public AllTmtRoundGamesResponse()
       : base(-1, 1, "", 1500019)
        {

        }
    }

    public class CancelNewGameRequest : BaseMessage
    {
        /**
         * This is the id of the link between the gamelinkid and the userid that needs to be deleted
         * from the GameLinkJoinRequestsTable.
         */
        public long gameLinkId { get; set; }
        public CancelNewGameRequest()

        : base(-1, 1, "", 1500010)
        {
        }
    }

    public class CancelNewGameResponse : BaseMessage
    {
        /**
    * This is the id of the link between the gamelinkid and the userid that needs to be deleted
    * from the GameLinkJoinRequestsTable.
    */
        public long gameLinkId { get; set; }

        /**
        * This boolean is to inform the client that their gameLink creation request is successfully
        * cancelled and removed from the DB.
        */
        public bool success { get; set; }

        public CancelNewGameResponse()

        : base(-1, 1, "", 1500011)
        {
        }
    }

    public class CompletedGameInfoRequest : BaseGameMessage
    {
        public CompletedGameInfoRequest()
       : base(-1, 1, "", 1500014)
        {

        }
    }

    public class CompletedGameInfoResponse : BaseGameMessage
    {
	    public string moveList { get; set; }
        public List<long> moveTimeList { get; set; }

        public long whiteTeamId { get; set; }
        public List<PlayerGameLobby> whiteTeamPlayers { get; set; }

        public long blackTeamId { get; set; }
        public List<PlayerGameLobby> blackTeamPlayers { get; set; }

        public long gameTime { get; set; }

        public long incrementTime { get; set; }

        public bool isMoveTimeConsidered { get; set; }

        public int gameType { get; set; }

        public int gameVariation { get; set; }

        public int gameSubVariation { get; set; }

        public int maxPlayersInMyTeam { get; set; }

        public bool isMyColorWhite { get; set; }

        public string initialFen { get; set; }
        public string chatList { get; set; }

        public long winnerId { get; set; }

        public int winState { get; set; }

        public int winType { get; set; }

        public int winnerTeamRating { get; set; }

        public int loserTeamRating { get; set; }

        public int computerLevel { get; set; }

        // tournament info - to support end of game screen & tournament games no tracker
        // some of the info is already available inside the object (at the game-cobnfig level), but it contains tournament name and round no
        // which otherwise can be fetched from other websocket messages
        public long tID { get; set; }
        public string tName { get; set; }
        public int tRoundNo { get; set; }
        public int tTotalRounds { get; set; }
        public int tTableNo { get; set; }
        public string tCategoryName { get; set; }
        public string tStartDate { get; set; }
        public string gameEndDate { get; set; }

        public CompletedGameInfoResponse()
       : base(-1, 1, "", 1500015)
        {

        }
    }


    public class GameLink : BaseGameLink
    {
        public GameLink()

        : base(-1, 1, "", 1500003)
        {
        }
    }

    public class GameTemplate : BaseGameTemplate
    {
        public GameTemplate()

        : base(-1, 1, "", 1500004)
        {
        }
    }

    public class MyWarsRequest : BaseMessage
    {
        public MyWarsRequest()

        : base(-1, 1, "", 1500001)
        {
        }
    }

    public class MyWarsResponse : BaseMessage
    {
        /**
         * This is the list of wars the student hosted.
         */
        public List<GameLink> warsList { get; set; }

        public MyWarsResponse()
             : base(-1, 1, "", 1500002)
        {

        }
    }

    public class NewGameCreationRequest : BaseMessage
    {
        public GameTemplate gameTemplate { get; set; }

        public int institutionId { get; set; }

        /**
        * This is the minimum rating of players who will be able to join.
       
        */
        public int minRating { get; set; }

        /**
       * This is the maximum rating of players who will be able to join.

       */
        public int maxRating { get; set; }

        public bool isRated { get; set; }

        // 0 - white, 1 - black, 2 - nopreference, 3 - opposite of partner
        public int colorPreference { get; set; }
        public NewGameCreationRequest()

        : base(-1, 1, "", 1500005)
        {
        }
    }

    public class NewGameCreationResponse : BaseMessage
    {
        public long templateId { get; set; }
        public string errorMessage { get; set; }

        public NewGameCreationResponse()
     : base(-1, 1, "", 1500006)
        {

        }
    }

    public class PlayerGameLobby : BasePlayer
    {
        public PlayerGameLobby()

        : base(-1, 1, "", 1500009)
        {
        }
    }

    public class WithdrawGameJoinRequest : BaseMessage
    {
        /**
         * This is the id of the link between the gamelinkid and the userid that needs to be deleted
         * from the GameLinkJoinRequestsTable.
         */
        public long gameLinkId { get; set; }

        public WithdrawGameJoinRequest()

        : base(-1, 1, "", 1500012)
        {
        }
    }

    public class WithdrawGameJoinResponse : BaseMessage
    {
        /**
       * This is the id of the link between the gamelinkid and the userid that needs to be deleted
       * from the GameLinkJoinRequestsTable.
       */
        public long gameLinkId { get; set; }

        /**
        * This boolean is to inform the client that their join request is successfully
        * withdrawn and removed from the DB.
        */
        public bool success { get; set; }

        public WithdrawGameJoinResponse()

        : base(-1, 1, "", 1500013)
        {
        }
    }
}
