/*
 * Concrete game link with default header values and the CHATGAMELINK id. SingleChat embeds it.
 */
namespace Messages
{
    public class ChatGameLink : BaseGameLink
    {
        public ChatGameLink() : base(-1, 1, "", MessageIDConstants.CHATGAMELINK)
        {
        }
    }
}
