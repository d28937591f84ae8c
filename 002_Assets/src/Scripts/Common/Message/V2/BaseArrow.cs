/*
 * Base message for arrows, holding square names and an arrow colour as plain strings. Subclasses
 * supply all four header values.
 */
namespace Messages
{
    public class BaseArrow: BaseMessage
    {
        public string squareNames { get; set; }
        public string arrowColor { get; set; }

        public BaseArrow(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
