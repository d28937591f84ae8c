/*
 * Defines the data-only messages for online coaching sessions: scheduling, joining, coach board
 * edits, media control, shared questions and their answers, hand raising, peeping, chat, and
 * reconnection. Each constructor passes -1, 1, an empty string and a number to its base, and that
 * number is different for every type in this file. The types hold no logic and are built from one
 * another: a schedule item and a board state travel inside the start and reconnection messages,
 * and question status and history responses carry whole questions, variations and participant
 * records. None of these classes initialises its lists or nested objects, so receivers must allow
 * for null.
 */
using System.Collections.Generic;

namespace Messages
{
    #region Online Scheduling Message Classes
    /// <summary>
    /// Carries a single long. A request built without setting it sends 0.
    /// </summary>
    public class MyOnlineCoachingRequest : BaseMessage
    {
        public long latestSavedCoachingCompleteTime { get; set; }

        public MyOnlineCoachingRequest() : base(-1, 1, "", 1800002)
        {
        }
    }

    public class MyOnlineCoachingResponse : BaseMessage
    {
        /// <summary>
        /// Null and empty are different states here, because nothing creates the list.
        /// </summary>
        public List<OnlineScheduleListItem> itemList { get; set; }

        public MyOnlineCoachingResponse() : base(-1, 1, "", 1800003)
        {
        }
    }

    /// <summary>
    /// The schedule time is sent as a string. The resulting OnlineScheduleListItem holds both this
    /// string and a separate long timeInMilli.
    /// </summary>
    public class CreateCoachingSessionRequest : BaseMessage
    {
        public string topic { get; set; }
        public string scheduledTime { get; set; }
        public List<long> invitedPlayers { get; set; }
        public List<long> coachList { get; set; }
        public long timeDuration { get; set; }

        public CreateCoachingSessionRequest() : base(-1, 1, "", 1800004)
        {
        }
    }

    public class CreateCoachingSessionResponse : BaseMessage
    {
        /// <summary>
        /// The reply returns the whole created item rather than just its coachingID.
        /// </summary>
        public OnlineScheduleListItem coachingItem { get; set; }

        public CreateCoachingSessionResponse() : base(-1, 1, "", 1800005)
        {
        }
    }

    /// <summary>
    /// An update is sent as a complete OnlineScheduleListItem, not as single changed fields, so any
    /// field left unset goes out at its default value.
    /// </summary>
    public class UpdateCoachingRequest : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }

        public UpdateCoachingRequest() : base(-1, 1, "", 1800006)
        {
        }
    }

    public class UpdateCoachingResponse : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }

        public UpdateCoachingResponse() : base(-1, 1, "", 1800007)
        {
        }
    }

    /// <summary>
    /// The delete pair carries nothing but the session ID. An unset ID goes out as 0.
    /// </summary>
    public class DeleteCoachingRequest : BaseMessage
    {
        public long coachingID { get; set; }

        public DeleteCoachingRequest() : base(-1, 1, "", 1800008)
        {
        }
    }

    public class DeleteCoachingResponse : BaseMessage
    {
        public long coachingID { get; set; }

        public DeleteCoachingResponse() : base(-1, 1, "", 1800009)
        {
        }
    }

    /// <summary>
    /// Although it derives from BaseMessage, this type is mostly used nested: in the schedule list,
    /// in the create and update replies, and in the start and reconnection messages.
    /// </summary>
    public class OnlineScheduleListItem : BaseMessage
    {
        public long coachingID { get; set; }
        public string topic { get; set; }
        public string scheduledTime { get; set; }
        public long timeInMilli { get; set; }
        /// <summary>
        /// A plain int; no status values are defined in this file.
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// Invited players, opted-out players and coaches are kept in three separate lists of long
        /// IDs. Nothing here keeps them from overlapping.
        /// </summary>
        public List<long> invitedPlayers { get; set; }
        public List<long> optOutPlayers { get; set; }
        public List<long> coachList { get; set; }
        public long timeTaken { get; set; }
        public long timeDuration { get; set; }

        public OnlineScheduleListItem() : base(-1, 1, "", 1800001)
        {
        }
    }

    /// <summary>
    /// The opt-out pair mirrors the delete pair: the session ID is its only field.
    /// </summary>
    public class OptOutFromCoachingRequest : BaseMessage
    {
        public long coachingID { get; set; }

        public OptOutFromCoachingRequest() : base(-1, 1, "", 1800010)
        {
        }
    }

    public class OptOutFromCoachingResponse : BaseMessage
    {
        public long coachingID { get; set; }

        public OptOutFromCoachingResponse() : base(-1, 1, "", 1800011)
        {
        }
    }
    #endregion

    #region Join Session Message Class
    /// <summary>
    /// Joining carries only the session ID.
    /// </summary>
    public class PlayerCoachingJoin : BaseMessage
    {
        public long coachingID { get; set; }

        public PlayerCoachingJoin() : base(-1, 1, "", 1800012)
        {
        }
    }

    /// <summary>
    /// Pairs the session's schedule item with its current board state. OnCoachingReconnection opens
    /// with the same pair.
    /// </summary>
    public class StartOnlineCoaching : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }
        public PresentBoardState boardState { get; set; }

        public StartOnlineCoaching() : base(-1, 1, "", 1800013)
        {
        }
    }

    /// <summary>
    /// A full board snapshot: position string, separate coach and student move records, the
    /// selected link, arrows, orientation and selected squares. Its own coachingID is set
    /// separately from any enclosing message's.
    /// </summary>
    public class PresentBoardState : BaseMessage
    {
        public long coachingID { get; set; }
        public long controllingCoachID { get; set; }
        public string fen { get; set; }
        public string topic { get; set; }
        public string coachPgnSoFar { get; set; }
        public string studentPgnSoFar { get; set; }
        public string selectedLink { get; set; }
        public List<CoachingArrow> arrowsList { get; set; }
        /// <summary>
        /// Named isWhiteAtTheBottom here but whiteAtTheBottom in FlipBoard. Code copying one into
        /// the other must map the names by hand.
        /// </summary>
        public bool isWhiteAtTheBottom { get; set; }
        public CoachingSelectedSquares selectedSquare { get; set; }

        public PresentBoardState() : base(-1, 1, "", 1800058)
        {
        }
    }

    /// <summary>
    /// Adds only a coachingID to BaseSelectedSquares. The same type is reused for the question's
    /// coachingSelectedSquare.
    /// </summary>
    public class CoachingSelectedSquares : BaseSelectedSquares
    {
        public long coachingID { get; set; }

        public CoachingSelectedSquares() : base(-1, 1, "", 1800025)
        {
        }
    }
    #endregion

    #region Coach Chess Board Message Classes
    /// <summary>
    /// The board-editing messages below each repeat a coachingID property instead of sharing a base
    /// for it.
    /// </summary>
    public class SetupFen : BaseMessage
    {
        public long coachingID { get; set; }
        public string fen { get; set; }

        public SetupFen() : base(-1, 1, "", 1800014)
        {
        }
    }

    public class CoachingTopicChange : BaseMessage
    {
        public long coachingID { get; set; }
        public string topic { get; set; }

        public CoachingTopicChange() : base(-1, 1, "", 1800055)
        {
        }
    }

    /// <summary>
    /// The three flags are independent bools that all default to false, so a sender must set each
    /// one it needs.
    /// </summary>
    public class MakeCoachMove : BaseMessage
    {
        public long coachingID { get; set; }
        public string selectedLink { get; set; }
        public string nextMove { get; set; }
        public bool isNewVariation { get; set; }
        public bool beforeAnnotation { get; set; }
        public bool updateStudents { get; set; }

        public MakeCoachMove() : base(-1, 1, "", 1800015)
        {
        }
    }

    /// <summary>
    /// With deleteFullVariation left false, the request goes out with that flag unset.
    /// </summary>
    public class DeleteCoachMove : BaseMessage
    {
        public long coachingID { get; set; }
        public string selectedLink { get; set; }
        public bool deleteFullVariation { get; set; }

        public DeleteCoachMove() : base(-1, 1, "", 1800016)
        {
        }
    }

    /// <summary>
    /// Here broadcast is a plain bool defaulting to false, as it is in StudentPgnSoFar.
    /// </summary>
    public class SelectAMove : BaseMessage
    {
        public long coachingID { get; set; }
        public string selectedLink { get; set; }
        public bool broadcast { get; set; }

        public SelectAMove() : base(-1, 1, "", 1800017)
        {
        }
    }

    public class MoveNAG : BaseMessage
    {
        public long coachingID { get; set; }
        public string selectedLink { get; set; }
        public string notationAnnotation { get; set; }

        public MoveNAG() : base(-1, 1, "", 1800018)
        {
        }
    }

    /// <summary>
    /// isBeforeMove places the text; MakeCoachMove uses a separate beforeAnnotation flag.
    /// </summary>
    public class MoveAnnotation : BaseMessage
    {
        public long coachingID { get; set; }
        public string selectedLink { get; set; }
        public string text { get; set; }
        public bool isBeforeMove { get; set; }

        public MoveAnnotation() : base(-1, 1, "", 1800019)
        {
        }
    }

    public class StudentPgnSoFar : BaseMessage
    {
        public long coachingID { get; set; }
        public string pgn { get; set; }
        public bool broadcast { get; set; }

        public StudentPgnSoFar() : base(-1, 1, "", 1800021)
        {
        }
    }

    /// <summary>
    /// Adds nothing to BaseArrow except its own constructor number. DrawArrow, PresentBoardState
    /// and OnlineCoachingQuestion all reuse it.
    /// </summary>
    public class CoachingArrow : BaseArrow
    {
        public CoachingArrow() : base(-1, 1, "", 1800050)
        {
        }
    }

    public class DrawArrow : BaseMessage
    {
        public long coachingID { get; set; }
        public CoachingArrow arrow { get; set; }

        public DrawArrow() : base(-1, 1, "", 1800022)
        {
        }
    }

    /// <summary>
    /// Arrows are removed by a list of square-name strings, not by passing a CoachingArrow object.
    /// </summary>
    public class DeleteArrow : BaseMessage
    {
        public long coachingID { get; set; }
        public List<string> squareNameList { get; set; }

        public DeleteArrow() : base(-1, 1, "", 1800023)
        {
        }
    }

    public class FlipBoard : BaseMessage
    {
        public long coachingID { get; set; }
        public bool whiteAtTheBottom { get; set; }

        public FlipBoard() : base(-1, 1, "", 1800024)
        {
        }
    }
    #endregion

    #region Media Control Message Classes
    /// <summary>
    /// One flag for the whole session; per-user exceptions travel in UnmuteUser and in the
    /// reconnection lists.
    /// </summary>
    public class MuteAllUsers : BaseMessage
    {
        public long coachingID { get; set; }
        public bool mute { get; set; }

        public MuteAllUsers() : base(-1, 1, "", 1800026)
        {
        }
    }

    public class SwitchOffAllStudentsVideo : BaseMessage
    {
        public long coachingID { get; set; }
        public bool isVideoOff { get; set; }

        public SwitchOffAllStudentsVideo() : base(-1, 1, "", 1800027)
        {
        }
    }

    /// <summary>
    /// Targets a single player through selectedPlayerId, with the bool mute carrying the requested
    /// state.
    /// </summary>
    public class UnmuteUser : BaseMessage
    {
        public long coachingID { get; set; }
        public long selectedPlayerId { get; set; }
        public bool mute { get; set; }

        public UnmuteUser() : base(-1, 1, "", 1800028)
        {
        }
    }
    #endregion

    #region Question Broadcast Message Classes
    // used to list the questions
    public class CoachingQuestionListItem : BaseQuestionListItem
    {
        /// <summary>
        /// Links a listed question to the receiver's own solve record.
        /// </summary>
        public OnlineCoachingPlayer mySolution { get; set; }

        public CoachingQuestionListItem() : base(-1, 1, "", 1800031)
        {
        }
    }

    /// <summary>
    /// Bundles a question with its listing entry, arrows, answer variations, selected squares and a
    /// long time limit. The existing note on CoachingQuestionStatusResponse says arrowList and
    /// answerList are left out of status replies.
    /// </summary>
    public class OnlineCoachingQuestion : BaseQuestion
    {
        public long coachingID { get; set; }
        public CoachingQuestionListItem questionItem { get; set; }
        public List<CoachingArrow> arrowList { get; set; }
        public List<CoachingAnswerVariation> answerList { get; set; }
        public long timeToSolve { get; set; }
        public CoachingSelectedSquares coachingSelectedSquare { get; set; }

        public OnlineCoachingQuestion() : base(-1, 1, "", 1800030)
        {
        }
    }

    // these are only sent to coaches
    public class ShareCoachingQuestionRequest : BaseMessage
    {
        public long coachingID { get; set; }
        public OnlineCoachingQuestion question { get; set; }
        public List<long> players { get; set; }
        
        public ShareCoachingQuestionRequest() : base(-1, 1, "", 1800033)
        {
        }
    }

    // this is sent to the students as well as the coaches (sender will be a player +ve id for a player)
    public class ShareCoachingQuestionResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public OnlineCoachingQuestion question { get; set; }

        public ShareCoachingQuestionResponse() : base(-1, 1, "", 1800034)
        {
        }
    }
    #endregion

    #region Hand Raising Class
    /// <summary>
    /// raisedHandUser identifies whose hand changes; raiseStatus defaults to false, which is the
    /// lowered state.
    /// </summary>
    public class RaiseHand : BaseMessage
    {
        public long coachingID { get; set; }
        public long raisedHandUser { get; set; }
        public bool raiseStatus { get; set; }

        public RaiseHand() : base(-1, 1, "", 1800029)
        {
        }
    }
    #endregion

    #region Submitting Questions
    /// <summary>
    /// Adds only a constructor number to BasePuzzleVariation. This type is the answer unit used
    /// throughout the question messages.
    /// </summary>
    public class CoachingAnswerVariation : BasePuzzleVariation
    {
        public CoachingAnswerVariation() : base(-1, 1, "", 1800032)
        {
        }
    }

    /// <summary>
    /// questionID is an int here, but CoachingQuestionStatusRequest uses a long. A long ID above
    /// int range cannot be carried by this request.
    /// </summary>
    public class CoachingQuestionSubmitRequest : BaseMessage
    {
        public long coachingID { get; set; }
        public int questionID { get; set; }
        public List<CoachingAnswerVariation> solutions { get; set; }
        /// <summary>
        /// submitType is an int with no values defined in this file.
        /// </summary>
        public int submitType { get; set; }

        public CoachingQuestionSubmitRequest() : base(-1, 1, "", 1800040)
        {
        }
    }

    public class CoachingQuestionSubmitResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public int submitType { get; set; }
        public OnlineCoachingPlayer submittedPlayer { get; set; }   // only player id is required here. sent to all the players and leader

        public CoachingQuestionSubmitResponse() : base(-1, 1, "", 1800041)
        {
        }
    }
    #endregion

    #region Collecting Question history / status
    /// <summary>
    /// Asks only by session ID; the reply is a list of full status responses.
    /// </summary>
    public class QuestionHistoryRequest : BaseMessage
    {
        public long coachingID { get; set; }

        public QuestionHistoryRequest() : base(-1, 1, "", 1800042)
        {
        }
    }

    /// <summary>
    /// Keeps wrong attempts and submitted variations in two separate lists on top of
    /// BaseSolvePlayer.
    /// </summary>
    public class OnlineCoachingPlayer : BaseSolvePlayer
    {
        public long coachingID { get; set; }
        public List<CoachingAnswerVariation> wrongAttempts { get; set; }
        public List<CoachingAnswerVariation> submittedVariations { get; set; }

        public OnlineCoachingPlayer() : base(-1, 1, "", 1800047)
        {
        }
    }

    /// <summary>
    /// Groups one answer variation with the IDs of the players who submitted it.
    /// </summary>
    public class SubmittedCoachingQuestionVariation : BaseMessage
    {
        public long coachingID { get; set; }
        public CoachingAnswerVariation variation { get; set; }
        public List<long> submittedPlayers { get; set; }    // len == 1 for students as they submit the variations only once. The list of submitted player ids sent only for the coaches

        public SubmittedCoachingQuestionVariation() : base(-1, 1, "", 1800046)
        {
        }
    }

    public class CoachingQuestionStatusRequest : BaseMessage
    {
        public long coachingID { get; set; }
        public long questionID { get; set; } // qID of the active question to get status of that particular question

        public CoachingQuestionStatusRequest() : base(-1, 1, "", 1800044)
        {
        }
    }

    /// <summary>
    /// Combines the question, grouped submissions and per-player records, so one message can
    /// rebuild a question's state.
    /// </summary>
    public class CoachingQuestionStatusResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public OnlineCoachingQuestion question { get; set; }    // arrowList and answerList for the students and coaches must not be sent here. Broadcast to members and non-members both
        public List<SubmittedCoachingQuestionVariation> submittedVariations { get; set; }
        public List<OnlineCoachingPlayer> participants { get; set; }    // scenario: question share and student submits before the reconnect

        public CoachingQuestionStatusResponse() : base(-1, 1, "", 1800045)
        {
        }
    }

    public class QuestionHistoryResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public List<CoachingQuestionStatusResponse> questionList { get; set; }  // This list is sent only for non-members.

        public QuestionHistoryResponse() : base(-1, 1, "", 1800043)
        {
        }
    }
    #endregion

    #region Question Timeout / Ending the Question
    /// <summary>
    /// The timeout and end messages have identical fields, both with an int questionID; only their
    /// type and constructor number differ.
    /// </summary>
    public class QuestionTimeout : BaseMessage
    {
        public long coachingID { get; set; }
        public int questionID { get; set; }

        public QuestionTimeout() : base(-1, 1, "", 1800038)
        {
        }
    }

    public class EndCoachingQuestion : BaseMessage
    {
        public long coachingID { get; set; }
        public int questionID { get; set; }

        public EndCoachingQuestion() : base(-1, 1, "", 1800039)
        {
        }
    }
    #endregion

    #region Peeping Class
    /// <summary>
    /// The start and end peep messages carry the same three IDs. The response swaps coachId for a
    /// fen position string.
    /// </summary>
    public class PeepUserSession : BaseMessage
    {
        public long coachingID { get; set; }
        public long selectedPlayerId { get; set; }  // for onlinecoaching, player id is same as userid 
        public long coachId { get; set; }   // peeper

        public PeepUserSession() : base(-1, 1, "", 1800035)
        {
        }
    }

    public class PeepUserResponse : BaseMessage
    {
        public long coachingID { get; set; }
        public long selectedPlayerId { get; set; }  // for onlinecoaching, player id is same as userid
        public string fen { get; set; }

        public PeepUserResponse() : base(-1, 1, "", 1800036)
        {
        }
    }

    public class PeepUserEnd : BaseMessage
    {
        public long coachingID { get; set; }
        public long selectedPlayerId { get; set; }  // for onlinecoaching, player id is same as userid
        public long coachId { get; set; }   // peeper

        public PeepUserEnd() : base(-1, 1, "", 1800037)
        {
        }
    }
    #endregion

    #region Chat Machanism
    /// <summary>
    /// Adds the sender's full OnlineCoachingPlayer record to BaseDiscussionChat.
    /// </summary>
    public class OnlineCoachingChat : BaseDiscussionChat
    {
        public OnlineCoachingPlayer chatOwner { get; set; }

        public OnlineCoachingChat() : base(-1, 1, "", 1800048)
        {
        }
    }
    #endregion

    #region Live Stream Classes
    /// <summary>
    /// A complete session snapshot for a reconnecting client: schedule item, board state, live and
    /// media flags, per-user mute and video lists, raised hands, peep state and chat history.
    /// </summary>
    public class OnCoachingReconnection : BaseMessage
    {
        public OnlineScheduleListItem coachingItem { get; set; }
        public PresentBoardState boardState { get; set; }

        public bool isLive { get; set; }
        public bool muteMembers { get; set; }
        public bool switchOffMembersVideo { get; set; }

        public List<long> unmutedPlayers { get; set; }
        public List<long> mutedCoaches { get; set; }
        public List<long> videoOffCoaches { get; set; }
        public List<long> raisedHandList { get; set; }
        /// <summary>
        /// A single ID rather than a list, so it defaults to 0 when no user is selected.
        /// </summary>
        public long peepSelectedUserId { get; set; }
        public List<long> usersPeepingMySession { get; set; }
        public List<OnlineCoachingChat> chatList { get; set; }

        public OnCoachingReconnection() : base(-1, 1, "", 1800059)
        {
        }
    }

    /// <summary>
    /// Names both the session and a coach ID.
    /// </summary>
    public class EndCoachingSession : BaseMessage
    {
        public long coachingID { get; set; }
        public long coachID { get; set; }

        public EndCoachingSession() : base(-1, 1, "", 1800049)
        {
        }
    }

    /// <summary>
    /// The question is referenced by a long named qID, unlike the int questionID in the submit and
    /// timeout messages.
    /// </summary>
    public class TryingCoachingAnswerRequest : BaseMessage
    {
        public long coachingID { get; set; }
        public long qID { get; set; }
        public CoachingAnswerVariation tryingAnswer { get; set; }

        public TryingCoachingAnswerRequest() : base(-1, 1, "", 1800051)
        {
        }
    }

    public class ResumeCoaching : BaseMessage
    {
        public long coachingID { get; set; }

        public ResumeCoaching() : base(-1, 1, "", 1800052)
        {
        }
    }

    /// <summary>
    /// The session ID property here is spelled coachindID, as it is in GoLive, so code that sets it
    /// must use that spelling. controllingCoachID matches the field of the same name in
    /// PresentBoardState.
    /// </summary>
    public class TakeControl : BaseMessage
    {
        public long coachindID { get; set; }
        public long controllingCoachID { get; set; }

        public TakeControl() : base(-1, 1, "", 1800053)
        {
        }
    }

    /// <summary>
    /// isLive has the same name as the flag in OnCoachingReconnection.
    /// </summary>
    public class GoLive : BaseMessage
    {
        public long coachindID { get; set; }
        public bool isLive { get; set; }

        public GoLive() : base(-1, 1, "", 1800054)
        {
        }
    }

    /// <summary>
    /// Switches a single coach's video, whereas SwitchOffAllStudentsVideo carries only one
    /// session-wide flag.
    /// </summary>
    public class CoachVideoOff : BaseMessage
    {
        public long coachingID { get; set; }
        public long coachID { get; set; }
        public bool isVideoOff { get; set; }

        public CoachVideoOff() : base(-1, 1, "", 1800057)
        {
        }
    }
    #endregion
}
