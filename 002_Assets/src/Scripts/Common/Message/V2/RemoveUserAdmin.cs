/*
 * Same shape as MakeUserAdmin, a group id and a user id. Only the message id tells them apart.
 */
namespace Messages
{
    public class RemoveUserAdmin : BaseMessage
    {
        public long groupId { get; set; }
        public long userId { get; set; }

        public RemoveUserAdmin() : base(-1, 1, "", MessageIDConstants.REMOVEUSERADMIN)
        {

        }
    }
}
