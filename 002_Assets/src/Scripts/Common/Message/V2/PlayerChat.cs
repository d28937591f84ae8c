/*
 * BasePlayer with default header values and the PLAYERCHAT id. It adds no fields.
 */
namespace Messages
{
    public class PlayerChat : BasePlayer
    {

        public PlayerChat() : base(-1, 1, "", MessageIDConstants.PLAYERCHAT)
        {
        }
    }
}
