/*
 * Message carrying a single time value, latestReceivedTime, under the REQUESTCHATS id.
 */
namespace Messages
{
    public class RequestChats : BaseMessage
    {
        public long latestReceivedTime { get; set; }

        public RequestChats() : base(-1, 1, "", MessageIDConstants.REQUESTCHATS)
        {
        }
    }
}
