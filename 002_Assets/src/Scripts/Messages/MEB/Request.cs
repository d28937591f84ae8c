/*
 * Gathers profile, statistics, homework, leaderboard, store and user-management messages, each a
 * property bag that forwards a fixed number to BaseMessage. Replies are built by nesting.
 * SinglePlayerProfile and ProfileInfoResponse hold MyProfile and MyStorePackage, and StoreResponse
 * holds four SingleStorePackage tiers. HomeworkStatisticsResponse holds HomeworkDataRange values,
 * which in turn hold HomeworkStatisticsItem lists, and the leaderboard and season-end responses
 * hold LobbyPlayer entries. Request and response pairs are numbered consecutively, for example
 * 1100031 and 1100032 for the leaderboard. Nothing is initialised, so lists and nested messages
 * stay null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Messages{
    /// <summary>
    /// myRating is an int, the same as on MyRatingResponse; AppRatingUpdateResponse, numbered next,
    /// has no properties of its own.
    /// </summary>
    public class AppRatingUpdateRequest:BaseMessage{
        public int myRating { get; set; }
        public AppRatingUpdateRequest() : base(-1,1,"",1100073){}
    }
    public class AppRatingUpdateResponse:BaseMessage{
        public AppRatingUpdateResponse() : base(-1,1,"",1100074){}
    }
    /// <summary>
    /// email and mobile are separate strings, so one lookup value can be sent while the other stays
    /// null; FetchUserResponse, numbered next, wraps a SinglePlayerProfile.
    /// </summary>
    public class FetchUserDetailsRequest : BaseMessage{
        public string email{ get; set; }
        public string mobile{ get; set; }
        public FetchUserDetailsRequest() : base(-1, 1, "", 1100041){}
    }
    public class FetchUserResponse : BaseMessage{
        public SinglePlayerProfile playerProfile { get; set; }
        public FetchUserResponse() : base(-1, 1, "", 1100042){}
    }
    /// <summary>
    /// One rating record with int highest and current ratings and a nested WinRatioStatistics;
    /// PlayerStatisticsResponse and ProfileInfoResponse carry lists of these.
    /// </summary>
    public class GameFormatStatistics : BaseMessage{
        public int highestRating{ get; set; }
        public int currentRating{ get; set; }
        public WinRatioStatistics winRatio { get; set; }
        public GameFormatStatistics() : base(-1, 1, "", 1100027){}
    }
    /// <summary>
    /// startDateDiff and endDateDiff are ints kept beside the string dates, so both forms travel
    /// together, and nothing here keeps them in agreement.
    /// </summary>
    public class HomeworkDataRange : BaseMessage{
        public List<HomeworkStatisticsItem> dataList{get;set;}
        public string startDate{get;set;}
        public string endDate{get;set;}
        public int startDateDiff{get;set;}
        public int endDateDiff{get;set;}
        public HomeworkDataRange() : base(-1,1,"",1100058){}
    }
    /// <summary>
    /// timeSpent is a long while count and rating are ints; type is an int with the same name as
    /// HomeworkStatisticsItemDetails.type.
    /// </summary>
    public class HomeworkStatisticsItem : BaseMessage{
        public int type{get;set;}
        public string remarks{get;set;}
        public long timeSpent{get;set;}
        public int count{get;set;}
        public int rating{get;set;}
        public HomeworkStatisticsItem() : base(-1, 1, "", 1100057){}
    }
    /// <summary>
    /// color is a string, so any conversion to a Unity Color is left to the code that reads it.
    /// </summary>
    public class HomeworkStatisticsItemDetails : BaseMessage{
        public int type {get;set;}
        public string label {get;set;}
        public string color {get;set;}
        public bool isTextWhite { get; set; }
        public bool hasRating {get;set;}
        public bool hasCount {get;set;}
        public bool isEnabled {get;set;}
        public bool canDisable {get;set;}
        public HomeworkStatisticsItemDetails() : base(-1, 1, "", 1100056){}
    }
    /// <summary>
    /// dayStart and dayEnd are ints rather than dates, unlike the string dates returned in each
    /// HomeworkDataRange.
    /// </summary>
    public class HomeworkStatisticsRequest : BaseMessage{
        public long selectedPlayerId {get;set;}
        public int academyId {get;set;}
        public int dayStart {get;set;}
        public int dayEnd {get;set;}
        public HomeworkStatisticsRequest() : base(-1, 1, "", 1100064){}
    }
    /// <summary>
    /// daysDiffType is a bare int with no constants defined here; every dataList entry carries its
    /// own item list, which may be null.
    /// </summary>
    public class HomeworkStatisticsResponse : BaseMessage{
        public List<HomeworkDataRange> dataList {get;set;}
        public int daysDiffType {get;set;}
        public HomeworkStatisticsResponse() : base(-1, 1, "", 1100065){}
    }
    /// <summary>
    /// LeaderboardResponse repeats selectedPlayerId and institutionId with the same types, so a
    /// reply carries the values it was asked for.
    /// </summary>
    public class LeaderboardRequest : BaseMessage{
        public long selectedPlayerId { get; set; }
        public int institutionId { get; set; }
        public LeaderboardRequest() : base(-1, 1, "", 1100031){}
    }
    /// <summary>
    /// previousSeasonId is a long, the same type as SeasonDetails.seasonId and
    /// SeasonEndRequest.seasonId.
    /// </summary>
    public class LeaderboardResponse : BaseMessage{
        public long selectedPlayerId { get; set; }
        public int institutionId { get; set; }
        public List<LobbyPlayer> playerList{get;set;}
        public long previousSeasonId { get; set; }
        public LeaderboardResponse() : base(-1, 1, "", 1100032){}
    }
    /// <summary>
    /// Extends BasePlayer with two int rating lists; ProfileInfoResponse carries lists with the
    /// same names and types.
    /// </summary>
    public class LobbyPlayer : BasePlayer{
        public List<int> allTimeRatingList{ get; set; }
        public List<int> currentSeasonRatingList{ get; set; }
        public LobbyPlayer() : base(-1, 1, "", 1100030){}
    }
    public class MyRatingRequest : BaseMessage {
        public MyRatingRequest() : base(-1, 1, "", 1100071) {
        }
    }
    public class MyRatingResponse : BaseMessage {
        public int myRating { get; set; }
        public string urlToRate { get; set; }
        public MyRatingResponse() : base(-1, 1, "", 1100072) {
        }
    }
    /// <summary>
    /// packageExpiryTime is a long, unlike the string packagePeriod; packageItenaries is null
    /// unless filled.
    /// </summary>
    public class MyStorePackage : BaseMessage{
        public int packageId{get;set;}
        public string packageName{ get; set; }
        public string packagePeriod{ get; set; }
        public long packageExpiryTime{get;set;}
        public List<string> packageItenaries{get;set;}
        public MyStorePackage() : base(-1, 1, "", 1100022){}
    }
    /// <summary>
    /// Reports one player's change as a long id and a bool, while OnlineUserList sends a whole list
    /// of long ids.
    /// </summary>
    public class OnlineStatusChange : BaseMessage{
        public long changedPlayerID { get; set; }
        public bool status { get; set; }
        public OnlineStatusChange() : base(-1,1,"",1100067){}
    }
    public class OnlineUserList : BaseMessage{
        public List<long> onlineUserList { get; set; }
        public OnlineUserList() : base(-1,1,"",1100066){}
    }
    public class PlayerListRequest : BaseMessage{
        public int institutionId { get; set; }
        public PlayerListRequest() : base(-1,1,"",1100043){}
    }
    public class PlayerListResponse : BaseMessage{
        public int institutionId { get; set; }
        public List<BasicPlayerProfile> playerList{ get; set; }
        public PlayerListResponse() : base(-1,1,"",1100044){}
    }
    public class PlayerStatisticsRequest : BaseMessage{
        public long selectedPlayerId { get; set; }
        public PlayerStatisticsRequest() : base(-1, 1, "", 1100028){}
    }
    /// <summary>
    /// monthWiseStatistics is a list of lists, so readers have to null-check both the outer list
    /// and each inner list before iterating.
    /// </summary>
    public class PlayerStatisticsResponse : BaseMessage{
        public long selectedPlayerId { get; set; }
        public List<GameFormatStatistics> gameStatisticsList{ get; set; }
        public List<List<GameFormatStatistics>> monthWiseStatistics{ get; set; }
        public PlayerStatisticsResponse() : base(-1, 1, "", 1100029){}
    }
    public class ProfileInfoRequest : BaseMessage{
        public long selectedPlayerId { get; set; }
        public ProfileInfoRequest() : base(-1,1,"",1100020){}
    }
    /// <summary>
    /// Combines profile, package and two GameFormatStatistics lists with the same rating lists
    /// LobbyPlayer carries.
    /// </summary>
    public class ProfileInfoResponse : BaseMessage{
        public long selectedPlayerId { get; set; }
        public MyProfile myProfile { get; set; }
        public MyStorePackage myStorePackage { get; set; }
        public List<GameFormatStatistics> academyStatistics{ get; set; }
        public List<GameFormatStatistics> globalStatistics { get; set; }
        public List<int> allTimeRatingList { get; set; }
        public List<int> currentSeasonRatingList { get; set; }
        public ProfileInfoResponse() : base(-1, 1, "", 1100021) {
        }
    }
    /// <summary>
    /// timeList holds longs and timeBonusList holds ints; nothing here ties their lengths or
    /// indices together.
    /// </summary>
    public class PuzzleRatingCalculation : BaseMessage{
        public int difficultyLevel{get;set;}
        public int correctVariation{get;set;}
        public int wrontAttempt{get;set;}
        public List<long> timeList{get;set;}
        public List<int> timeBonusList{get;set;}
        public PuzzleRatingCalculation() : base(-1,1,"",1100055){}
    }
    public class SeasonDetails : BaseMessage{
        public long seasonId{get;set;}
        public long seasonEndTime { get; set; }
        public string seasonName { get; set; }
        public SeasonDetails() : base(-1,1,"",1100023){}
    }
    /// <summary>
    /// availabilityType is a bare int and duration is a long; this class fixes no unit for either.
    /// </summary>
    public class SendAvailabilityType : BaseMessage{
        public int availabilityType { get; set; }
        public long duration{ get; set; }
        public SendAvailabilityType() : base(-1,1,"",1100037){}
    }
    /// <summary>
    /// Bundles MyProfile and MyStorePackage with userType and an int institution list;
    /// FetchUserResponse, CreateUserRequest and CreateUserResponse all carry it as playerProfile.
    /// </summary>
    public class SinglePlayerProfile : BaseMessage{
        public int userType { get; set; }
        public MyProfile profile{ get; set; }
        public MyStorePackage storePackage { get; set; }
        public List<int> institutions { get; set; }
        public SinglePlayerProfile() : base(-1, 1, "", 1100040){}
    }
    /// <summary>
    /// Keeps three string lists with related names plus a StoreItem list; nothing here checks that
    /// the name, value and display lists have equal lengths.
    /// </summary>
    public class SingleStorePackage : BaseMessage{
        public List<string> packageItenaryNames{get;set;}
        public List<string> packageItenaryValues { get; set; }
        public List<string> packageItenaryValuesDisplay { get; set; }
        public List<StoreItem> packageItems{get;set;}
        public SingleStorePackage() : base(-1, 1, "", 1100034){}
    }
    /// <summary>
    /// The ids here are strings, as are countryID and stateID on MyProfile and StateListRequest, so
    /// they compare as text.
    /// </summary>
    public class StateDetails : BaseMessage{
        public string stateName { get; set; }
        public string stateID { get; set; }
        public string stateAssociationID { get; set; }
        public StateDetails() : base(-1,1,"",1100068){}
    }

    public class StateListRequest : BaseMessage{
        public string countryID { get; set; }
        public StateListRequest() : base(-1,1,"",1100069){}
    }
    public class StateListResponse : BaseMessage{
        public string countryID { get; set; }
        public List<StateDetails> stateDetailsList { get; set; }
        public StateListResponse() : base(-1,1,"",1100070){}
    }
    /// <summary>
    /// packagePrice is a long and discount is a float; this class applies no discount itself.
    /// </summary>
    public class StoreItem : BaseMessage{
        public int packageId {get;set;}
        public string packageName{ get; set; }
        public long duration{ get; set; }
        public long packagePrice{ get; set; }
        public float discount{ get; set; }
        public StoreItem() : base(-1, 1, "", 1100033){}
    }
    public class StoreRequest : BaseMessage{
        public StoreRequest() : base(-1, 1, "", 1100035){}
    }
    /// <summary>
    /// Holds one SingleStorePackage per fixed tier plus a MyStorePackage; any tier that is not sent
    /// stays null.
    /// </summary>
    public class StoreResponse : BaseMessage{
        public SingleStorePackage freePackage{get;set;}
        public SingleStorePackage bronzePackage{ get; set; }
        public SingleStorePackage silverPackage{ get; set; }
        public SingleStorePackage goldPackage{ get; set; }
        public MyStorePackage myStorePackage{ get; set; }
        public StoreResponse() : base(-1, 1, "", 1100036){}
    }
    public class AppUpgrade : BaseMessage{
        public string newVersion{ get; set; }
        public string header { get; set; }
        public string message{ get; set; }
        public string buttonText{ get; set; }
        public bool forcedUpdate{ get; set; }
        public string appURL { get; set; }
        public AppUpgrade() : base(-1, 1, "", 1100017){}
    }
    /// <summary>
    /// Slimmer profile used by PlayerListResponse.playerList; mobile1 and mobile2 mirror the
    /// same-named fields on MyProfile.
    /// </summary>
    public class BasicPlayerProfile : BaseMessage {
        public int userType { get; set; }
        public string name{ get; set; }
        public string email { get; set; }
        public string mobile1 { get; set; }
        public string mobile2 { get; set; }
        public string packageName{ get; set; }
        public long fbId { get; set; }
        public int profilePicType { get; set; }
        public BasicPlayerProfile() : base(-1, 1, "", 1100038){
        }
    }
    public class CreateUserRequest : BaseMessage{
        public SinglePlayerProfile playerProfile { get; set; }
        public CreateUserRequest() : base(-1,1,"",1100045){}
    }
    public class CreateUserResponse : BaseMessage{
        public SinglePlayerProfile playerProfile { get; set; }
        public CreateUserResponse() : base(-1,1,"",1100046){}
    }
    /// <summary>
    /// userId is a long; DeleteUserResponse repeats it with a success flag.
    /// </summary>
    public class DeleteUserRequest : BaseMessage{
        public long userId { get; set; }
        public DeleteUserRequest() : base(-1,1,"",1100047){}
    }
    public class DeleteUserResponse : BaseMessage{
        public long userId { get; set; }
        public bool success { get; set; }
        public DeleteUserResponse() : base(-1,1,"",1100048){}
    }
    /// <summary>
    /// Every device field is a string, including screenSize, so any dimensions have to be parsed by
    /// the reader.
    /// </summary>
    public class DeviceDetails : BaseMessage{
        public string deviceId{ get; set; }
        public string model{ get; set; }
        public string manufacturer{ get; set; }
        public string os{ get; set; }
        public string osVersion{ get; set; }
        public string screenSize{ get; set; }
        public DeviceDetails() : base(-1, 1, "", 1100003){}
    }
    public class GetMyHomeworkDetails : BaseMessage{
        public string date{get;set;}
        public GetMyHomeworkDetails() : base(-1,1,"",1100062){}
    }
    public class GetSinglePlayerProfile : BaseMessage{
        public long selectedPlayerId{ get; set; }
        public GetSinglePlayerProfile() : base(-1, 1, "", 1100039){}
    }
    /// <summary>
    /// Has the same offlineItemList, appItemList and date fields as UpdateMyHomeworkData, so the
    /// received lists can be assigned straight into an update.
    /// </summary>
    public class MyHomeworkDetailsResponse : BaseMessage{
        public List<HomeworkStatisticsItem> offlineItemList {get;set;}
        public List<HomeworkStatisticsItem> appItemList {get;set;}
        public string date {get;set;}
        public int dateDiff {get;set;}
        public MyHomeworkDetailsResponse() : base(-1,1,"",1100063){}
    }

    /// <summary>
    /// - Player Profile data)*/
    public class MyProfile : BaseMessage{
		/// <summary>
		/// - Player )*/
		public string email{ get; set; }
		/// <summary>
		/// mobile1 and mobile2 are independent strings; no rule here says which one has to be
		/// filled.
		/// </summary>
		public string mobile1{ get; set; }
		public string mobile2{ get; set; }
		public string dob{ get; set; }
		public string language{ get; set; }
        /// <summary>
        /// fideRating, rapidRating and blitzRating are separate ints, while fideID is a long.
        /// </summary>
        public int fideRating { get; set; }
        public long fideID { get; set; }
        public string name { get; set; }
        public string gender { get; set; }
        public string fatherName { get; set; }
        public string motherName { get; set; }
        public string country { get; set; }
        public string countryID { get; set; }
        public string state { get; set; }
        public string stateID { get; set; }
        public string city { get; set; }
        public string description { get; set; }
        public bool contactMe { get; set; }

        /// <summary>
        /// profileImageType and fbID correspond by name to profilePicType and fbId on other
        /// messages but are spelled differently, so mapping code has to pair them by hand.
        /// </summary>
        public int profileImageType{ get; set; }
        public long fbID { get; set; }
        public List<int> institutionIdList { get; set; }
        public int rapidRating { get; set; }
        public int blitzRating { get; set; }
		public MyProfile() : base(-1, 1, "", 1100019){
		}
	}

    /// <summary>
    /// seasonId is a long; SeasonEndResponse repeats it alongside a LobbyPlayer list.
    /// </summary>
    public class SeasonEndRequest : BaseMessage{
        public long seasonId{ get; set; }
        public SeasonEndRequest() : base(-1,1,"",1100053){}
    }
    public class SeasonEndResponse : BaseMessage{
        public long seasonId{ get; set; }
        public List<LobbyPlayer> playerList{get;set;}
        public SeasonEndResponse() : base(-1,1,"",1100054){}
    }
    /// <summary>
    /// Sends a whole list of HomeworkStatisticsItemDetails, the same type that
    /// ABFeatures.homeworkItemList carries.
    /// </summary>
    public class UpdateHomeworkStatisticsItems : BaseMessage{
        public List<HomeworkStatisticsItemDetails> itemList {get;set;}
        public UpdateHomeworkStatisticsItems() : base(-1,1,"",1100059){}
    }
    public class UpdateMyHomeworkData : BaseMessage{
        public List<HomeworkStatisticsItem> offlineItemList {get;set;}
        public List<HomeworkStatisticsItem> appItemList {get;set;}
        public string date {get;set;}
        public UpdateMyHomeworkData() : base(-1,1,"",1100060){}
    }
    /// <summary>
    /// status is a bare int, and date is a string like the date sent in UpdateMyHomeworkData.
    /// </summary>
    public class UpdateMyHomeworkDataResponse : BaseMessage{
        public int status {get;set;}
        public string date {get;set;}
        public UpdateMyHomeworkDataResponse() : base(-1,1,"",1100061){}
    }

    /// <summary>
	/// - Profile Data to be updated
	/// </summary>
	public class UpdateProfile : BaseMessage{
		/// <summary>
		/// - Player's Profile data)*/
		public MyProfile profile{ get; set; }
		public UpdateProfile() : base(-1, 1, "", 1100025){
		}
	}
	/// <summary>
	/// fideRating is returned as an int next to status, the same type as MyProfile.fideRating.
	/// </summary>
	public class UpdateProfileResponse : BaseMessage{
		public int status{ get; set; }
        public int fideRating { get; set; }
        public UpdateProfileResponse() : base(-1, 1, "", 1100026){
		}
	}
}
