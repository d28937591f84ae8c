/*
 * Concrete game template with default header values and the CHATGAMETEMPLATE id.
 */
namespace Messages
{
    public class ChatGameTemplate : BaseGameTemplate
    {
        public ChatGameTemplate() : base(-1, 1, "", MessageIDConstants.CHATGAMETEMPLATE)
        {
        }
    }
}
