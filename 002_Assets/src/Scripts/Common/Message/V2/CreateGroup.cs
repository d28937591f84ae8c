/*
 * Message giving an institution, a group name and an image, under the CREATEGROUP id. It carries
 * no group id.
 */
namespace Messages
{
    public class CreateGroup : BaseMessage
    {
        public int institutionId { get; set; }
        public string groupName { get; set; }
        public string groupImage { get; set; }

        public CreateGroup() : base(-1, 1, "", MessageIDConstants.CREATEGROUP)
        {

        }
    }
}
