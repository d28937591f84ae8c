/*
 * Message pairing a group id with a single user id, under the MAKEUSERADMIN id.
 */
namespace Messages
{
    public class MakeUserAdmin : BaseMessage
    {
        public long groupId { get; set; }
        public long userId { get; set; }

        public MakeUserAdmin() : base(-1, 1, "", MessageIDConstants.MAKEUSERADMIN)
        {

        }
    }
}
