/*
 * Base message for one entry in a question list. It holds question and file ids, an index, total
 * score, type, lock flag, difficulty and participant counts.
 */
namespace Messages
{
    public class BaseQuestionListItem : BaseMessage
    {
        public long qID { get; set; }
        public long fileID { get; set; }
        public int indexValue { get; set; }
        public int totalScore { get; set; }
        public int type { get; set; }
        public bool isLocked { get; set; }
        public int difficulty { get; set; }
        public int totalParticipants { get; set; }
        /// <summary>
        /// This count is stored separately from totalParticipants, and nothing here keeps it within
        /// that total.
        /// </summary>
        public int solvingParticipants { get; set; }

        public BaseQuestionListItem(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
