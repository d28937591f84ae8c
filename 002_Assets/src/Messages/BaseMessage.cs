/*
 * Carries the four fields that every message shares; the constructor sets them and toJSON writes
 * them out.
 */
namespace Messages
{
    public class BaseMessage
    {
        public long playerId { get; set; }
        public int appNo { get; set; }
        public string sessionId { get; set; }
        public int messageId { get; set; }

        public BaseMessage(long playerId, int appNo, string sessionId, int messageId)
        {
            this.playerId = playerId;
            this.appNo = appNo;
            this.sessionId = sessionId;
            this.messageId = messageId;
        }

        /// <summary>
        /// SerializeObject(this) serializes the runtime type, so the public properties of a
        /// subclass are written along with these four.
        /// </summary>
        public string toJSON()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
