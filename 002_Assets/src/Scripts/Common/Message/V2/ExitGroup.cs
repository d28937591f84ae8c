/*
 * Message carrying only a group id, under the EXITGROUP id.
 */
namespace Messages
{
    public class ExitGroup : BaseMessage
    {
        public long groupId { get; set; }

        public ExitGroup() : base(-1, 1, "", MessageIDConstants.EXITGROUP)
        {

        }
    }
}
