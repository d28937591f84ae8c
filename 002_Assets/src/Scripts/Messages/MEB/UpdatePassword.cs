/*
 * Holds password, registration-key, game-type and current-game messages, each a property bag
 * forwarding a fixed number to BaseMessage. AvailableGameTypesResponse nests lists of GameTime and
 * GameTypeData, and the available game types request and response sit at consecutive numbers
 * 1100013 and 1100014.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Messages{
	/// <summary>
	/// Update Password Request Message -(List : 1+00008)
	/// </summary>
	public class UpdatePasswordRequest : BaseMessage{
		/// <summary>
		/// Both passwords are plain string properties; UpdatePasswordResponse, numbered next,
		/// reports only a bool.
		/// </summary>
		public string currPassword{ get; set; }
		public string newPassword{ get; set; }
		public UpdatePasswordRequest() : base(-1, 1, "", 1100008){
		}
	}
	/// <summary>
	/// Password Password Response Message - (List : 1+00009)
	/// </summary>
	public class UpdatePasswordResponse : BaseMessage{
		public bool success{ get; set; }
		public UpdatePasswordResponse() : base(-1, 1, "", 1100009){
		}
	}
	public class RegKey : BaseMessage{
        public string regKey{ get; set; }

		public RegKey() : base(-1, 1, "", 1100010){
		}
	}
	public class AvailableGameTypesRequest:BaseMessage{
		public AvailableGameTypesRequest() : base(-1, 1, "", 1100013){}
	}

	public class AvailableGameTypesResponse : BaseMessage{
		/// <summary>
		/// currentVersion is an int, the same type as ABFeatures.availableGameTypeVersion.
		/// </summary>
		public int currentVersion{get;set;}
		public List<GameTime> availableGameTime{get;set;}
		public List<GameTypeData> availableGameTypeData{get;set;}
		public AvailableGameTypesResponse() : base(-1, 1, "", 1100014){}
	}

	public class GameTime : BaseMessage{
		public int gameSubVariation{get;set;}
		/// <summary>
		/// durationList and incrementList are separate long lists; nothing here keeps their lengths
		/// in step.
		/// </summary>
		public List<long> durationList{get;set;}
		public List<long> incrementList{get;set;}
		public GameTime() : base (-1,1,"",1100015){}
	}

	public class GameTypeData : BaseMessage{
		public int gameType{get;set;}
		public List<int> gameVariationList {get;set;}
		public List<int> gameSubVariationList { get; set; }
		public List<string> opponentsType { get; set; }
		public GameTypeData() : base(-1,1,"",1100016){}
	}

	/// <summary>
	/// Refers to current game info of a player
	/// </summary>
	public class CurrentGameInfo:BaseMessage{
		public long boardId { get; set; }
		public long coachingID { get; set; }
		public CurrentGameInfo() : base(-1, 1, "", 1100011){}
	}
}
