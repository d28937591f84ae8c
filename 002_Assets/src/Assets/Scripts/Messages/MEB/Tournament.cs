/*
 * Defines the tournament messages as plain property bags: each class holds only auto-properties
 * and passes a fixed argument set to its base constructor, ending in a number of its own. Data
 * moves by nesting rather than through methods. List, lobby and result responses carry
 * TournamentItem values, the leaderboard response holds categories of TournamentPlayer entries,
 * and a result update carries one TournamentRoundPairing. Request and response pairs use
 * consecutive numbers, such as 1600012 and 1600013 for the leaderboard, and no constructor assigns
 * a property, so every list and nested object starts as null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Messages{
	/// <summary>
	/// Shared tournament record: TournamentListResponse holds a list of these, while
	/// TournamentLobbyResponse and TournamentResultResponse each carry a single one.
	/// </summary>
	public class TournamentItem : BaseMessage{
		public long tID{ get; set; }
		public string name{ get; set; }
		/// <summary>
		/// startDate, endDate and resultDate are strings, so any parsing is left to the reader,
		/// while startsIn and registerClosesAt are held as long values.
		/// </summary>
		public string startDate{ get; set; }
		public string endDate{ get; set; }
		public long startsIn{ get; set; }
		public int maxReg{ get; set; }
		public int regCount{ get; set; }
		public int totalRounds{ get; set; }
		public int currentRound{ get; set; }
		public int totalCashPrize{ get; set; }
		public bool joined{ get; set; }
		public TournamentGameTemplate template{ get; set; }
		public bool canRegister{ get; set; }
		public bool isCompleted{ get; set; }
		public string registerLink{ get; set; }
		public string registerLinkName{ get; set; }
		public long registerClosesAt{ get; set; }
		/// <summary>
		/// Stays null unless assigned, since the constructor sets nothing; code walking the
		/// categories has to handle a missing list as well as an empty one.
		/// </summary>
		public List<TournamentCategory> categoryList{ get; set; }
		public int numOfSelTimeSlot{ get; set; }
		public int timeSlotChangeBefore{ get; set; }
		public int timeSlotChangeAcceptBefore{ get; set; }
		public int startTime{ get; set; }
		public int endTime{ get; set; }
		public int slotDifference{ get; set; }
		public bool showWishingVideo{ get; set; }
		public bool videoEnabled{ get; set; }
		public bool isStanyBDay { get; set; }
		public string resultDate{ get; set; }
		public TournamentOrganiser organiser{ get; set; }
		/// <summary>
		/// Reuses TournamentOrganiser, so the single organiser and every entry in this list share
		/// one shape.
		/// </summary>
		public List<TournamentOrganiser> sponsorers{ get; set; }
		public bool isPrivate{ get; set; }
		public string santuName { get; set; }
		public string stanyName { get; set; }

		public TournamentItem() : base(-1, 1, "", 1600004){
		}
	}

	/// <summary>
	/// Groups TournamentPlayer entries under one int categoryID; TournamentLeaderboardResponse
	/// holds a list of these.
	/// </summary>
	public class TournamentLeaderboardCategory : BaseMessage{
		public int categoryID{ get; set; }
		public List<TournamentPlayer> playerList{ get; set; }

		public TournamentLeaderboardCategory() : base(-1, 1, "", 1600023){
		}
	}

	/// <summary>
	/// Numbered just before TournamentLeaderboardResponse (1600012 and 1600013); roundNumber is an
	/// int, like currentRound on that response.
	/// </summary>
	public class TournamentLeaderboardRequest : BaseMessage{
		public long tID{ get; set; }
		public int roundNumber{ get; set; }

		public TournamentLeaderboardRequest() : base(-1, 1, "", 1600012){
		}
	}

	public class TournamentLeaderboardResponse : BaseMessage{
		public int currentRound{ get; set; }
		public List<TournamentLeaderboardCategory> categoryList{ get; set; }

		public TournamentLeaderboardResponse() : base(-1, 1, "", 1600013){
		}
	}

	public class TournamentListRequest : BaseMessage{
		public TournamentListRequest() : base(-1, 1, "", 1600001){
		}
	}

	public class TournamentListResponse : BaseMessage{
		public List<TournamentItem> itemList{ get; set; }

		public TournamentListResponse() : base(-1, 1, "", 1600002){
		}
	}

	public class TournamentLobbyRequest : BaseMessage{
		public long tID{ get; set; }

		public TournamentLobbyRequest() : base(-1, 1, "", 1600005){
		}
	}

	public class TournamentLobbyResponse : BaseMessage{
		public TournamentItem tournamentItem{ get; set; }

		public TournamentLobbyResponse() : base(-1, 1, "", 1600006){
		}
	}

	public class TournamentOrganiser : BaseMessage{
		public int id{ get; set; }
		public string name{ get; set; }
		public string link{ get; set; }
		public string description{ get; set; }
		public string personName{ get; set; }
		public string designation{ get; set; }
		public string extraInfo{ get; set; }

		public TournamentOrganiser() : base(-1, 1, "", 1600032){
		}
	}

	public class TournamentPairingCategory : BaseMessage{
		public int categoryID{ get; set; }
		public List<PairingItem> pairingList{ get; set; }

		public TournamentPairingCategory() : base(-1, 1, "", 1600024){
		}
	}

	/// <summary>
	/// Extends BasePlayer rather than BaseMessage but calls it with the same argument pattern;
	/// points and progress are floats, while the standings and fideRating are ints.
	/// </summary>
	public class TournamentPlayer : BasePlayer{
		public int initialStanding{ get; set; }
		public int currentStanding{ get; set; }
		public float points{ get; set; }
		public float progress{ get; set; }
		public int fideRating{ get; set; }

		public TournamentPlayer() : base(-1, 1, "", 1600007){}
	}

	public class TournamentPrizeInfoList : BaseMessage{
		public List<PrizeCategory> prizeCategoryList {get;set;}

		public TournamentPrizeInfoList() : base(-1, 1, "", 1600014){
		}
	}

	public class TournamentResultResponse : BaseMessage{
		public long tID{ get; set; }
		public TournamentItem tournamentInfo{ get; set; }
		public List<PrizeCategory> prizeCategoryList{ get; set; }

		public TournamentResultResponse() : base(-1, 1, "", 1600021){
		}
	}

	/// <summary>
	/// Carries a single round's pairing through TournamentRoundPairing, whereas
	/// TournamentPairingCategory holds a whole PairingItem list.
	/// </summary>
	public class TournamentResultUpdate: BaseMessage{
		public long tID{ get; set; }
		public TournamentRoundPairing pairing{ get; set; }

		public TournamentResultUpdate() : base(-1, 1, "", 1600031){
		}
	}

	/// <summary>
	/// Refers to a single round pairing
	/// </summary>
	public class TournamentRoundPairing: BaseMessage
	{
		public int round{ get; set; }
		public PairingItem pairingItem{ get; set; }
		public TournamentRoundPairing() : base (-1, 1, "", 1600027){
		}
	}
}
