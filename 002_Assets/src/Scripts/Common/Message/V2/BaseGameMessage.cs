/*
 * Base message that adds a board id to the header values its subclasses pass through.
 */
namespace Messages
{
    public class BaseGameMessage : BaseMessage
    {
        public long boardId { get; set; }

        public BaseGameMessage(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
