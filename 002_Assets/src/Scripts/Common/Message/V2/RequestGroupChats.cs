/*
 * Message carrying a group id and a recentChatId, under the REQUESTGROUPCHATS id.
 */
namespace Messages
{
    public class RequestGroupChats : BaseMessage
    {
        public long recentChatId { get; set; }
        public long groupId { get; set; }

        public RequestGroupChats() : base(-1, 1, "", MessageIDConstants.REQUESTGROUPCHATS)
        {
        }
    }
}
