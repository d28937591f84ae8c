/*
 * Message carrying one group id, under the REQUESTCHATGROUP id.
 */
namespace Messages
{
    public class RequestChatGroup : BaseMessage
    {
        public long groupId { get; set; }

        public RequestChatGroup() : base(-1, 1, "", MessageIDConstants.REQUESTCHATGROUP)
        {
        }
    }
}
