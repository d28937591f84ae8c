/*
 * Message sending text to a group by id. Its replyChatId refers to an earlier chat, matching the
 * field of the same name in SingleChat.
 */
namespace Messages
{
    public class SendChat : BaseMessage
    {
        public long groupId { get; set; }
        public string message { get; set; }
        public long replyChatId { get; set; }

        public SendChat() : base(-1, 1, "", MessageIDConstants.SENDCHAT)
        {
        }
    }
}
