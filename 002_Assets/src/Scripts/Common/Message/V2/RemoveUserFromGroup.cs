/*
 * Pairs a group id with a single user id, whereas AddUserToGroup takes a list of user ids.
 */
namespace Messages
{
    public class RemoveUserFromGroup : BaseMessage
    {
        public long groupId { get; set; }
        public long userId { get; set; }

        public RemoveUserFromGroup() : base(-1, 1, "", MessageIDConstants.REMOVEUSERFROMGROUP)
        {

        }
    }
}
