/*
 * Base for chat messages. It carries the chat id and type, the text, and reply details that point
 * at an earlier chat through replyChatId. Subclasses pass all header values through.
 */
namespace Messages
{
    public class BaseDiscussionChat : BaseMessage
    {
        public long sourceID { get; set; }
        public long chatId { get; set; }
        public int chatType { get; set; }
        public string chatMessage { get; set; }
        /// <summary>
        /// The reply's player name and text travel alongside replyChatId, so a reply carries the
        /// quoted details with it.
        /// </summary>
        public string replyPlayerName { get; set; }
        public string replyText { get; set; }
        public long replyChatId { get; set; }

        public BaseDiscussionChat(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
