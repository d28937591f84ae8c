/*
 * Holds user-detail and number-status messages as property bags whose constructors only forward a
 * fixed number to BaseMessage. Each Get message sits one number below its list holder (1100076 and
 * 1100077, 1100079 and 1100080), and UpdateNumberSaveStatus bundles NumberSaveStatus entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Messages
{
	public class AllUserDetailsToSendMessage : BaseMessage
	{
		public List<UserDetailToSendMessage> userDetailsList{ get; set; }
		public AllUserDetailsToSendMessage() : base(-1, 1, "", 1100077){
		}
	}

	public class GetAllUserDetailsToSendMessage : BaseMessage
	{
		public int userType { get; set; }
		public GetAllUserDetailsToSendMessage() : base(-1, 1, "", 1100076){
		}
	}
	public class NumberSaveStatus : BaseMessage{
		public int status{ get; set; }
		public NumberSaveStatus() : base(-1, 1, "", 1100081){
		}
	}

	public class TournamentUpdateUserDetailsList : BaseMessage
	{
		public List<UserDetailToUpdateTournament> userDetailsList { get; set; }
		public TournamentUpdateUserDetailsList() : base(-1, 1, "", 1100080){
		}
	}

	public class GetTournamentUpdateUserDetails : BaseMessage
	{
		/// <summary>
		/// mobileList and emailList are separate lists; nothing here ties an entry in one to the
		/// same index in the other.
		/// </summary>
		public List<string> mobileList{get;set;}
		public List<string> emailList{get;set;}
		public GetTournamentUpdateUserDetails() : base(-1, 1, "", 1100079){
		}
	}

	public class UpdateNumberSaveStatus : BaseMessage{
		public List<NumberSaveStatus> statusList{ get; set; }
		public UpdateNumberSaveStatus() : base(-1, 1, "", 1100082){
		}
	}
}
