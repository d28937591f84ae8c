/*
 * One chat entry. It holds the chat and group ids, the owner as a PlayerChat, a type code and
 * reply details, plus an embedded ChatGameLink, image and voice strings, the message text and the
 * sent time. ChatList carries a list of these.
 */
namespace Messages
{
    public class SingleChat : BaseMessage
    {
        public long chatId { get; set; }
        public long groupId { get; set; }
        public PlayerChat chatOwner { get; set; }
        public int chatType { get; set; }
        public string replyPlayerName { get; set; }
        public string replyText { get; set; }
        public long replyChatId { get; set; }
        /// <summary>
        /// Reference fields such as this game link and chatOwner start null unless the sender
        /// assigns them.
        /// </summary>
        public ChatGameLink gameLink { get; set; }
        public string image { get; set; }
        public string voice { get; set; }
        public string message { get; set; }
        public long sentTime { get; set; }

        public SingleChat() : base(-1, 1, "", MessageIDConstants.SINGLECHAT)
        {
        }
    }
}
