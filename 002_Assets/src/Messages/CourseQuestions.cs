using System.Collections.Generic;

namespace Messages
{
    public class AppendCourseQuestionRequest : BaseMessage
    {

        public long fileID { get; set; }

        public List<CoachCourseQuestion> courseQuestionList { get; set; }

        public bool isLastMessage { get; set; }

        public AppendCourseQuestionRequest()
             : base(-1, 1, "", 1700016)
        {

        }
    }

    public class AppendCourseQuestionResponse : BaseMessage
    {
        public bool success { get; set; }

        public AppendCourseQuestionResponse()
             : base(-1, 1, "", 1700017)
        {

        }
    }

    public class AssignCourseQuestionRequest : BaseMessage
    {
        /**
         * This is the list of questions/courseWars to be assigned to the indicated
         * folders or files.
         */
        public List<long> idList { get; set; }

        public int fileType { get; set; } // 0 - file, 1 - folder

        public long fileID { get; set; }
        public long selectedGroupId { get; set; }
        public string folderPath { get; set; }

        public AssignCourseQuestionRequest()

        : base(-1, 1, "", 1700045)
        {
        }
    }

    public class AssignCourseQuestionResponse : BaseMessage
    {
        public bool success { get; set; }
        public AssignCourseQuestionResponse()

        : base(-1, 1, "", 1700046)
        {
        }
    }

    public class CoachCourseQuestion : BaseMessage
    {
        public long qID { get; set; }
        public long fileID { get; set; }
        public int indexValue { get; set; }
        public int type { get; set; }
        public int difficulty { get; set; }
        public string title { get; set; }
        public string hint { get; set; }
        public bool rotateBoard { get; set; }
        public List<CourseArrow> arrowList { get; set; }
        public string selectedSquares { get; set; }
        public string fen { get; set; }

        public List<CourseAnswerVariation> answerList { get; set; }
        public int puzzleResult { get; set; }
        public string pgn { get; set; }

        public CourseSelectedSquares courseSelectedSquare { get; set; }

        public List<long> sharedGroups { get; set; }

        public CoachCourseQuestion()
             : base(-1, 1, "", 1700011)
        {

        }
    }

    public class CoachCourseQuestionListRequest : BaseMessage
    {

        public long fileID { get; set; }

        public CoachCourseQuestionListRequest()

        : base(-1, 1, "", 1700012)
        {
        }
    }

    public class CoachCourseQuestionListResponse : BaseMessage
    {
        public FileStructureNode file { get; set; }

        public List<CoachCourseQuestion> courseQuestionList { get; set; }

        public CoachCourseQuestionListResponse()

        : base(-1, 1, "", 1700013)
        {
        }
    }

    public class CourseAnswerVariation : BasePuzzleVariation { 
    
        public CourseAnswerVariation()

        : base(-1, 1, "", 1700010)
        {
        }
    }

    public class CourseArrow : BaseArrow {
        public CourseArrow()
          : base(-1, 1, "", 1700043)
        {

        }
    }

    public class CourseChat : BaseDiscussionChat
    {
        public PlayerCourse chatOwner { get; set; }

        public CourseAnswerVariation variation { get; set; }

        public CourseChat()
            : base(-1, 1, "", 1700038)
        {

        }
    }

    public class CourseChatList : BaseMessage
    {
        public List<CourseChat> chatList { get; set; }

        public CourseChatList()
            : base(-1, 1, "", 1700039)
        {

        }
    }

    public class CourseQuestion : BaseQuestion { 
        public CourseQuestionListItem questionItem { get; set; }

        public List<CourseArrow> arrowList { get; set; }

        public List<CourseAnswerVariation> answerList { get; set; }

        public CourseSelectedSquares courseSelectedSquare { get; set; }

        // sharedBatches are to indicate whether the question is in "shared batch" section
        // or "my batch" section - the way it works is that the student browses a list of 
        // questions, shared_batches can store the batches that a question was present in
        // as the question is used to solve
        public List<long> sharedBatches { get; set; }


        public CourseQuestion()
            : base(-1, 1, "", 1700030)
        {

        }
    }

    public class CourseQuestionListItem : BaseQuestionListItem {

        public PlayerCourse mySolution { get; set; }

        public CourseQuestionListItem()

        : base(-1, 1, "", 1700024)
        {
        }
    }

    public class CourseScoreCalculation : BaseMessage
    {
        public List<long> pickTimeList { get; set; }
        public List<int> pickTimeBonusList { get; set; }

        public List<CourseScoreCalculationItem> scoreCalculationList { get; set; }

        public CourseScoreCalculation()
            : base(-1, 1, "", 1700036)
        {
        }
    }

    public class CourseScoreCalculationItem : BaseMessage
    {
        public int questionType { get; set; }

        public List<PuzzleRatingCalculation> scoreCalculation { get; set; }

        public CourseScoreCalculationItem()
            : base(-1, 1, "", 1700037)
        {
        }
    }

    public class CourseSelectedSquares : BaseSelectedSquares {
        public CourseSelectedSquares()
      : base(-1, 1, "", 1700044)
        {

        }
    }

    public class DashboardFileNode : BaseMessage
    {
        public long fileID { get; set; }
        public string path { get; set; }

        public int questionsAssigned { get; set; }
        public List<DashboardPlayerCourse> studentsList { get; set; }

        public DashboardFileNode()
        : base(-1, 1, "", 1700051)
        {
        }
    }

    public class DashboardPlayerCourse : BaseSolvePlayer {
        public int questionsSolved { get; set; }
        public DashboardPlayerCourse()
      : base(-1, 1, "", 1700050)
        {

        }
    }


    public class DashboardQuestion : BaseMessage
    {
        // top level (summary) - CP title, node and answersubmitted/ total participants
        /**
         * This is the question along with summary data on how many people are submitted answer
         * and how many students the question is assigned to.
         */
        public CourseQuestion question { get; set; }

        // second level (inner) - Variation and players who submitted (for each variation).
        public List<SubmittedCourseAnswer> submittedAnswers { get; set; }

        // To give total answers possible
        public List<PlayerCourse> participants { get; set; }

        public DashboardQuestion()
        : base(-1, 1, "", 1700049)
        {
        }
    }

    public class DeleteNodeRequest : BaseMessage
    {
        public FileStructureNode node { get; set; }

        public DeleteNodeRequest()

        : base(-1, 1, "", 1700008)
        {
        }
    }

    public class DeleteNodeResponse : BaseMessage
    {
        /**
         * The deleted file/folder (node) that needs to be deleted in the client side.
         */
        public FileStructureNode node { get; set; }

        public DeleteNodeResponse()
             : base(-1, 1, "", 1700009)
        {
            
        }
    }

    public class DiscussCourseQuestionRequest : BaseMessage
    {
        public long qID { get; set; }
        public DiscussCourseQuestionRequest()
             : base(-1, 1, "", 1700028)
        {

        }
    }

    public class DiscussCourseQuestionResponse : BaseMessage
    {
        /**
         * This is the question along with summary data on how many people are submitted answer
         * and how many students the question is assigned too.
         */
        public CourseQuestion question { get; set; }

        /**
         * This is a list of all submitted answers, in each submitted answer we have
         * the answer with its details and a list of studentIds who submitted it.
         */
        public List<SubmittedCourseAnswer> submittedAnswers { get; set; }

        public List<PlayerCourse> participants { get; set; }

        public long prevQuesID { get; set; }

        public bool prevQuesSolved { get; set; }

        public long nextQuesID { get; set; }

        public bool nextQuesSolved { get; set; }

        public DiscussCourseQuestionResponse()
             : base(-1, 1, "", 1700029)
        {

        }
    }


    public class EditCourseQuestionRequest : BaseMessage
    {
        public CoachCourseQuestion courseQuestion { get; set; }

        public EditCourseQuestionRequest()
             : base(-1, 1, "", 1700018)
        {

        }
    }

    public class EditCourseQuestionResponse : BaseMessage
    {
        public bool success { get; set; }

        public EditCourseQuestionResponse()
             : base(-1, 1, "", 1700019)
        {

        }
    }

    public class FileDashboardRequest : BaseMessage
    {
        public long fileID { get; set; }
        public long batchID { get; set; }
        public FileDashboardRequest()

        : base(-1, 1, "", 1700052)
        {
        }
    }

    public class FileDashboardResponse : BaseMessage
    {
        public long batchID { get; set; }
        public List<DashboardQuestion> questionList { get; set; }

        public FileDashboardResponse()
        : base(-1, 1, "", 1700053)
        { }
    }

    public class FileStructureNode : BaseMessage
    {
        /**
         * This is the fileID, this should uniquely identify a file in the DB.
         */
        public long fileID { get; set; }

        /**
         * This should be what ever is to be displayed in the UI as the name of the node.
         */
        public string nodeName { get; set; }

        /**
         * This is the path that leads to the node.
         */
        public string path { get; set; }

        /**
         * If there are child (recursive) file/folder within this node, childCount would be the count
         * of said file/folder.
         */
        public int childCount { get; set; }

        /**
         * This is to inform whether this node is a File or a Folder.
         */
        public int fileType { get; set; }

        /**
         * This is to inform whether the node is locked or not, if not then it must be present in the
         * CurrentlyUsedFilesTable as well.
         */
        public bool isLocked { get; set; }

        /**
         * If this boolean is true, then this file can be edited by this coach, if not then the file
         * has either been shared to this coach or has locked to not be edited my the coach.
         */
        public bool editable { get; set; }

        // This is for share (push) failures.
        public List<long> sharedGroups { get; set; }

        /**
         * This all the courseWars that are assigned within this file.
         * ONLY FOR SENDING FILES TO STUDENT MESSAGE, NOT REQUIRED IN MYSTRUCTURE FILES.
         */
        public int totalQuestions { get; set; }

        /**
         * This is the count of total courseWars within a specific file that have been solved
         * by a student, this is required for student side.
         */
        public int questionsSolved { get; set; }

        /**
         * This is the count of question assigned to a specific file, this is used in the dashboard.
         */
        public int questionsAssigned { get; set; }

        public FileStructureNode()
             : base(-1, 1, "", 1700001)
        {

        }
    }

    public class FolderDashboardRequest : BaseMessage
    {
        public string folderPath { get; set; }
        public long batchID { get; set; }
        public FolderDashboardRequest()

        : base(-1, 1, "", 1700054)
        {
        }
    }

    public class FolderDashboardResponse : BaseMessage
    {
        public long batchID { get; set; }
        public List<DashboardFileNode> fileList { get; set; }

        public FolderDashboardResponse()
        : base(-1, 1, "", 1700055)
        { }
    }

    public class GetCourseScoreCalculation : BaseMessage
    {
        public GetCourseScoreCalculation()
             : base(-1, 1, "", 1700035)
        {

        }
    }

    public class HasUnsolvedQuestionsRequest : BaseMessage
    {
        public HasUnsolvedQuestionsRequest()

        : base(-1, 1, "", 1700056)
        {
        }
    }

    public class MyDBStructureRequest : BaseMessage
    {
        public bool isLiveUpdate { get; set; }
        public MyDBStructureRequest()

        : base(-1, 1, "", 1700002)
        {
        }
    }

    public class MyDBStructureResponse : BaseMessage
    {
        /**
         * This is the list of File/Folders that a specific coach has.
         */
        public List<FileStructureNode> fileList { get; set; }

        public bool isLiveUpdate { get; set; }

        public MyDBStructureResponse()
             : base(-1, 1, "", 1700003)
        {

        }
    }

    public class PlayerCourse : BaseSolvePlayer
    {
        public List<CourseAnswerVariation> wrongAttempts { get; set; }

        public List<CourseAnswerVariation> submittedVariations { get; set; }

        // for discuss question setnext - used only in server
        public long publishTime { get; set; }

        public PlayerCourse()
      : base(-1, 1, "", 1700031)
        {

        }
    }

    public class SendCourseChat : BaseMessage
    {
        public long qID { get; set; }

        public string chatMessage { get; set; }

        public long replyChatId { get; set; }

        public SendCourseChat()
            : base(-1, 1, "", 1700040)
        {

        }
    }

    public class SendCourseChatVariation : BaseMessage
    {
        public long qID { get; set; }

        public CourseAnswerVariation variation { get; set; }

        public long replyChatId { get; set; }

        public SendCourseChatVariation()
            : base(-1, 1, "", 1700041)
        {

        }
    }

    public class SolveCourseQuestionRequest : BaseMessage
    {
        public long qID { get; set; }

        public SolveCourseQuestionRequest()

        : base(-1, 1, "", 1700025)
        {
        }
    }

    public class SolveCourseQuestionResponse : BaseMessage
    {
        public CourseQuestion question { get; set; }

        public SolveCourseQuestionResponse()

        : base(-1, 1, "", 1700026)
        {
        }
    }

    public class StudentCourseQuestionListRequest : BaseMessage
    {

        public long fileID { get; set; }

        public StudentCourseQuestionListRequest()

        : base(-1, 1, "", 1700022)
        {
        }
    }

    public class StudentCourseQuestionListResponse : BaseMessage
    {
        /**
         * This is an object containg the list of file IDs that the student is assigned to.
         */
        public FileStructureNode file { get; set; }

        /**
         * This is the list of all question didarts where the student with that studentId is assigned
         * to each didart in the list.
         */
        public List<CourseQuestionListItem> questionList { get; set; }

        public StudentCourseQuestionListResponse()

        : base(-1, 1, "", 1700023)
        {
        }
    }

    public class SubmitCourseAnswerRequest : BaseMessage
    {
        public long qID { get; set; }
        public long fileID { get; set; }
        public int submitType { get; set; } // 0 - index, 1 - common, 2 - next_course

        public List<CourseAnswerVariation> answer { get; set; }

        public bool hasScoreCalculation { get; set; }

        public SubmitCourseAnswerRequest()
             : base(-1, 1, "", 1700032)
        {

        }
    }

    public class SubmitCourseAnswerResponse : BaseMessage
    {
        public long qID { get; set; }
        public long fileID { get; set; }
        public int submitType { get; set; }
        public bool success { get; set; }

        public long nextQID { get; set; }
        public SubmitCourseAnswerResponse()
             : base(-1, 1, "", 1700033)
        {

        }
    }

    public class SubmittedCourseAnswer : BaseMessage
    {
        /**
         *  The submitted answer details.
         */
        public CourseAnswerVariation answer { get; set; }

        /**
         * The studentList of all the students who submitted this particular answer.
         */
        public List<long> submittedPlayers { get; set; }

        public SubmittedCourseAnswer()

        : base(-1, 1, "", 1700027)
        {
        }
    }

    // start learn from coaching (show the sample answer right away, and let the student check if the variation is okay
    public class TryingCourseAnswerRequest : BaseMessage
    {
        public long qID { get; set; }
        public long fileID { get; set; }
        public CourseAnswerVariation tryingAnswer { get; set; }

        public TryingCourseAnswerRequest()
             : base(-1, 1, "", 1700034)
        {

        }
    }

    public class TryingCourseAnswerResponse : BaseMessage
    {
        public long qID { get; set; }
        public string bestMove { get; set; }
        public bool isValid { get; set; }

        public TryingCourseAnswerResponse()
             : base(-1, 1, "", 1700042)
        {

        }
    }


    public class UnassignCourseQuestionRequest : BaseMessage
    {
        /**
         * This is the list of questions/courseWars to be unassigned from the indicated
         * folders or files.
         */
        public List<long> idList { get; set; }

        /**
         * If this is true, then there is a possibility that some questions are present in a folder
         * than in that instance we would have to unassign all the questions in the entire
         * folder. We would have to recursively unassign the questions from all of its child
         * nodes.
         */
        public int fileType { get; set; } // 0 - file, 1 - folder

        public long fileID { get; set; }
        public long selectedGroupId { get; set; }
        public string folderPath { get; set; }

        public UnassignCourseQuestionRequest()

        : base(-1, 1, "", 1700047)
        {
        }
    }

    public class UnassignCourseQuestionResponse : BaseMessage
    {
        public bool success { get; set; }
        public UnassignCourseQuestionResponse()

        : base(-1, 1, "", 1700048)
        {
        }
    }

    public class UnlockCourseQuestionRequest : BaseMessage
    {
        /**
         * This is the list of questions/courseWars to be unlocked from the indicated
         * folders or files.
         */
        public List<long> idList { get; set; }

        /**
         * If this is true, then there is a possibility that some questions are present in a folder
         * than in that instance we would have to unlock all the questions in the entire
         * folder. We would have to recursively unlock the questions from all of its child
         * nodes.
         */
        public int fileType { get; set; } // 0 - file, 1 - folder

        public long fileID { get; set; }
        public List<long> selectedGroupIds { get; set; }

        public string folderPath { get; set; }

        public UnlockCourseQuestionRequest()

        : base(-1, 1, "", 1700020)
        {
        }
    }

    public class UnlockCourseQuestionResponse : BaseMessage
    {
        public bool success { get; set; }
        public UnlockCourseQuestionResponse()

        : base(-1, 1, "", 1700021)
        {
        }
    }

    public class UpdateCourseQuestionListRequest : BaseMessage
    {

        public long fileID { get; set; }

        public List<CoachCourseQuestion> courseQuestionList { get; set; }

        public bool isLastMessage { get; set; }

        public UpdateCourseQuestionListRequest()

        : base(-1, 1, "", 1700014)
        {
        }
    }

    public class UpdateCourseQuestionListResponse : BaseMessage
    {
        /**
         * This is true if the list was successfully updated in the DB, if not then false.
         */
        public bool success { get; set; }

        public UpdateCourseQuestionListResponse()

        : base(-1, 1, "", 1700015)
        {
        }
    }

    public class UpdateNodeRequest : BaseMessage
    {

        public FileStructureNode node { get; set; }

        public string oldPath { get; set; }

        public UpdateNodeRequest()

        : base(-1, 1, "", 1700006)
        {
        }
    }

    public class UpdateNodeResponse : BaseMessage
    {
        /**
         * This node is the file/folder that needs to be updated on the client side.
         */
        public FileStructureNode node { get; set; }

        public UpdateNodeResponse()
             : base(-1, 1, "", 1700007)
        {
            
        }
    }
}
