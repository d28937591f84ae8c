/*
 * Defines the data-only messages for tournament rounds: fetching a player's games, listing
 * pairings by round and category, asking for and answering time-slot changes, and describing
 * prizes, categories and slots. Each constructor passes -1, 1, an empty string and a number to its
 * base, and that number differs for every type in this file. Most messages name the tournament by
 * a long tID, but the pairing list pair uses tournamentId. Lists and nested objects are never
 * initialised here, so they are null unless set.
 */
using System.Collections.Generic;

namespace Messages
{
    public class AllMyRoundsRequest : BaseMessage
    {
        public long tID { get; set; }
        public long selectedPlayerID { get; set; }

        public AllMyRoundsRequest() : base(-1, 1, "", 1600028)
        {
        }
    }

    /// <summary>
    /// Besides the player and their games, carries the location both as one combined description
    /// string and as separate country, state and city strings.
    /// </summary>
    public class AllMyRoundsResponse : BaseMessage
    {
        public string dob { get; set; }
        public string description { get; set; }  // city + "," + state + "," + country
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public TournamentPlayer selectedPlayer { get; set; }
        public List<TournamentRoundPairing> gameList { get; set; }    // same response is sent to all clients

        public AllMyRoundsResponse() : base(-1, 1, "", 1600029)
        {
        }
    }

    public class AvailableTimeSlotRequest : BaseMessage
    {
        public long tID { get; set; }

        public AvailableTimeSlotRequest() : base(-1, 1, "", 1600017)
        {
        }
    }

    public class AvailableTimeSlotResponse : BaseMessage
    {
        public int startTime { get; set; }

        public AvailableTimeSlotResponse() : base(-1, 1, "", 1600018)
        {
        }
    }

    /// <summary>
    /// The cancel request and response have identical fields. A slot is located by tournament,
    /// table, round and category together.
    /// </summary>
    public class CancelTimeSlotRequest : BaseMessage
    {
        public long tID { get; set; }
        public int tableNumber { get; set; }
        public int currentRound { get; set; }
        public int categoryID { get; set; }

        public CancelTimeSlotRequest() : base(-1, 1, "", 1600025)
        {
        }
    }

    public class CancelTimeSlotResponse : BaseMessage
    {
        public long tID { get; set; }
        public int tableNumber { get; set; }
        public int currentRound { get; set; }
        public int categoryID { get; set; }

        public CancelTimeSlotResponse() : base(-1, 1, "", 1600026)
        {
        }
    }

    public class GetTournamentItem : BaseMessage
    {
        public long tID { get; set; }

        public GetTournamentItem() : base(-1, 1, "", 1600030)
        {
        }
    }

    /// <summary>
    /// Holds two teams as player lists plus the table, slot choice and requested slots. Status and
    /// outcome are plain ints, so any value fits, including ones outside the listed codes.
    /// </summary>
    public class PairingItem : BaseGameMessage
    {
        public List<TournamentPlayer> teamAPlayers { get; set; }
        public List<TournamentPlayer> teamBPlayers { get; set; }
        public int tableNumber { get; set; }
        public long gameStartsIn { get; set; }
        public int selectedTimeSlot { get; set; }
        public List<int> requestedTimeSlotList { get; set; }
        public int gameStatus { get; set; } // 0 => Not Started  1 => Ongoing 2 => Special Br(Guess The Move/ Blitz) 3 => End
        /// <summary>
        /// Following the note on position below, integer math on 130 gives 130 % 64 = 2 and 130 /
        /// 64 = 2, while any value from 0 to 63 gives 0 for the second part.
        /// </summary>
        public int winType { get; set; }    // only for end, 0 => tie, 1 => teamA wins, 2 => teamB wins, 3 => draw, 4 => void
        public int categoryID { get; set; }

        public PairingItem() : base(-1, 1, "", 1600011)
        {
        }
    }

    public class PairingListRequest : BaseMessage
    {
        public long tournamentId { get; set; }
        public int roundNumber { get; set; }

        public PairingListRequest() : base(-1, 1, "", 1600009)
        {
        }
    }

    public class PairingListResponse : BaseMessage
    {
        public int currentRound { get; set; }
        public List<TournamentPairingCategory> categoryList { get; set; }
        public long tournamentId { get; set; }

        public PairingListResponse() : base(-1, 1, "", 1600010)
        {
        }
    }

    public class PrizeCategory : BaseMessage
    {
        public int categoryID { get; set; }
        public string prizeListName { get; set; }
        public List<PrizeItem> prizeList { get; set; }

        public PrizeCategory() : base(-1, 1, "", 1600015)
        {
        }
    }

    public class PrizeItem : BaseMessage
    {
        public int position { get; set; }   // from 0, position % 64 => starting position in terms of individual players, position / 64 => starting position in terms of uniform distribution
        public int cashPrize { get; set; }
        public bool trophy { get; set; }
        public bool certificate { get; set; }
        public string goodiesName { get; set; }
        public string goodiesImage { get; set; }
        public TournamentPlayer player { get; set; }

        public PrizeItem() : base(-1, 1, "", 1600016)
        {
        }
    }

    public class TimeSlot : BaseMessage
    {
        public int slotID { get; set; }
        public string slotName { get; set; }

        public TimeSlot() : base(-1, 1, "", 1600008)
        {
        }
    }

    /// <summary>
    /// The request lists every slot the player asked for. The response carries a single
    /// selectedSlot, the responding player and an accept flag that defaults to false.
    /// </summary>
    public class TimeSlotChangeRequest : BaseMessage
    {
        public long tID { get; set; }
        public int tableNumber { get; set; }
        public int currentRound { get; set; }
        public List<int> requestedSlotList { get; set; }
        public long requestedPlayerID { get; set; }
        public int categoryID { get; set; }

        public TimeSlotChangeRequest() : base(-1, 1, "", 1600019)
        {
        }
    }

    public class TimeSlotChangeResponse : BaseMessage
    {
        public long tID { get; set; }
        public int tableNumber { get; set; }
        public int currentRound { get; set; }
        public int selectedSlot { get; set; }
        public long respondedPlayerID { get; set; }
        public bool accept { get; set; }
        public int categoryID { get; set; }

        public TimeSlotChangeResponse() : base(-1, 1, "", 1600020)
        {
        }
    }

    /// <summary>
    /// A category pairs its ID and name with an int default start time. AvailableTimeSlotResponse
    /// also carries its start time as an int.
    /// </summary>
    public class TournamentCategory : BaseMessage
    {
        public int categoryID { get; set; }
        public string categoryName { get; set; }
        public int defaultStartTime { get; set; }

        public TournamentCategory() : base(-1, 1, "", 1600022)
        {
        }
    }

    /// <summary>
    /// Adds only its own constructor number to BaseGameTemplate.
    /// </summary>
    public class TournamentGameTemplate : BaseGameTemplate
    {
        public TournamentGameTemplate() : base(-1, 1, "", 1600003)
        {
        }
    }
}
