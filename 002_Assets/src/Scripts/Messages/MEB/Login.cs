/*
 * Declares the login and institution messages, all property bags that forward a fixed number to
 * BaseMessage. LoginRequest and SocialLogin carry the same client fields (appVersion,
 * deviceDetails, mobile, loginChannel, loginInstitutionID, abFeatureVersion, is64Bit), so a field
 * added to one has a matching slot to check in the other. SocialRegistrationConfirmResponse wraps
 * a whole SocialLogin. LoginResponse, MyInstitutionsResponse and AllInstitutionResponse all reuse
 * Institution.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Messages{
    /// <summary>
    /// Every list here starts null until set; abFeatureVersion has the same name and int type as
    /// the fields of that name in LoginRequest and SocialLogin.
    /// </summary>
    public class ABFeatures : BaseMessage{
        public List<int> menuList{ get; set; }
        public List<string> puzzleDifficultyLevel{ get; set; }
        public List<string> puzzleResult{ get; set; }
        public List<string> gameFormatList{ get; set; }
        public int availableGameTypeVersion{get;set;}
        public List<int> ratingRange{get;set;}
        public bool dailyGameEnabled{get;set;}
        public bool puzzleUploadEnabled{get;set;}
        /// <summary>
        /// puzzleRating and homeworkItemList nest PuzzleRatingCalculation and
        /// HomeworkStatisticsItemDetails, so this message also carries all of those types' fields.
        /// </summary>
        public List<PuzzleRatingCalculation> puzzleRating{get;set;}
        public List<HomeworkStatisticsItemDetails> homeworkItemList{get;set;}
        public List<int> homeworkStatisticsDayRange{get;set;}
        public int hwDaysToEdit{get;set;}
        public int hwDaysToAdd{get;set;}
        public int imageRefreshDays {get;set;}
        public List<string> courseQuestionType{get;set;}
        public int abFeatureVersion{get;set;}
        public ABFeatures() : base(-1, 1, "", 1100012){}
    }
    public class AllInstitutionRequest : BaseMessage{
        public AllInstitutionRequest():base(-1,1,"",1100049){}
    }
    public class AllInstitutionResponse : BaseMessage{
        public List<Institution> institutionList{get;set;}
        public AllInstitutionResponse() : base(-1, 1, "", 1100050){}
    }
	/// <summary>
	/// - Login Request Message(List : 1+00001)
	/// </summary>
	public class LoginRequest:BaseMessage{
		public string email{get;set;}
		public string mobile{get;set;}
        public string password{ get; set; }
        /// <summary>
        /// email and mobile are separate strings, so either can be sent while the other stays null.
        /// </summary>
        public bool isLogin{ get; set; }        
		/// - App Version
		/// </summary>
		public string appVersion{ get; set; }
		/// <summary>
		/// - Device Details)*/
		public DeviceDetails deviceDetails{ get; set; }

        /// <summary>
        /// Need to send When register institution
        /// </summary>
        public int registerInstitutionID { get; set; }

        /// <summary>
        /// Need to send when login institution
        /// </summary>
        public int loginInstitutionID { get; set; }
        /// <summary>
        /// loginChannel and loginInstitutionID appear again in SocialLogin with the same int types.
        /// </summary>
        public int loginChannel { get; set; }
        public int abFeatureVersion {get;set;}
        public bool is64Bit {
			get;
			set;
		}
        public LoginRequest() : base(-1,1,"",1100001){}
	}
	/// <summary>
	/// Login Response Message -(List : 1+00004)
	/// </summary>
	public class LoginResponse : BaseMessage{
        /// <summary>
        /// status is a bare int; this class defines no constants that give its values meaning.
        /// </summary>
        public int status { get; set; }
        public string name { get; set; }
        public Institution currentInstitution { get; set; }
        public bool isTemporaryPassword { get; set; }
        public int userType { get; set; }
        public long fbID { get; set; }
        public bool tournamentEnabled { get; set; }
        public bool courseEnabled { get; set; }
        public bool isProfileDataFilled { get; set; }
        public int profilePicType { get; set; }
        public int packageType { get; set; }
        /// <summary>
        /// Holds institution ids as ints, matching Institution.institutionId and
        /// MyProfile.institutionIdList.
        /// </summary>
        public List<int> institutionIdList { get; set; }
		public LoginResponse() : base(-1, 1, "", 1100004){
		}
    }
	/// <summary>
	/// Appears both in the institution list responses and as LoginResponse.currentInstitution;
	/// defaultGroupId is a long while institutionId is an int.
	/// </summary>
	public class Institution:BaseMessage{
		public int institutionId{ get; set; }
		public string institutionName{ get; set; }
        public string institutionImageURL { get; set; }
        public string joinedDate { get; set; }
        public long defaultGroupId { get; set; }
        public bool isDarkBG { get; set; }
        public Institution() : base(-1, 1, "", 1100005){
		}
	}

	public class MyInstitutionsRequest : BaseMessage{
		public MyInstitutionsRequest() : base(-1, 1, "", 1100006){}
	}
	public class MyInstitutionsResponse : BaseMessage{
		public List<Institution> institutionList { get; set; }

		public MyInstitutionsResponse() : base(-1, 1, "", 1100007){}
	}

	public class SocialLogin : BaseMessage{
        /// <summary>
        /// fbId is a long here, as are fbID on LoginResponse and MyProfile; the capitalisation
        /// differs, so mapping between them has to match names by hand.
        /// </summary>
        public long fbId { get; set; }
		public string firstName{ get; set; }
		public string lastName{ get; set; }
		public string gender{ get; set; }
		public string link{ get; set; }
		public string businessToken{ get; set; }

        public string email { get; set; }

        /// <summary>
		/// - App Version
		/// </summary>
		public string appVersion{ get; set; }
		/// <summary>
		/// - Device Details)*/
		public DeviceDetails deviceDetails{ get; set; }
        public string mobile { get; set; }
        public int loginChannel { get; set; }
        public int loginInstitutionID { get; set; }
        public int abFeatureVersion {get;set;}
        public bool is64Bit {
			get;
			set;
		}
		        public SocialLogin() : base(-1, 1, "", 1100002){}
    }
    public class SocialRegistrationConfirm : BaseMessage{
        public string email { get; set; }
        public string mobile { get; set; }
        public SocialRegistrationConfirm()  : base(-1, 1, "", 1100051){}
    }
    public class SocialRegistrationConfirmResponse : BaseMessage{
        /// <summary>
        /// Wraps an entire SocialLogin, so this payload carries every field that message has.
        /// </summary>
        public SocialLogin loginData { get; set; }
        public SocialRegistrationConfirmResponse()  : base(-1, 1, "", 1100052){}
    }
}
