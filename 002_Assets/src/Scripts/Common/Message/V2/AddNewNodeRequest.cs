/*
 * Request message that wraps one FileStructureNode to be added, sent under the ADDNEWNODEREQUEST
 * id.
 */
namespace Messages
{
    public class AddNewNodeRequest : BaseMessage
    {
        public FileStructureNode newNode { get; set; }
        public AddNewNodeRequest() : base(-1, 1, "", MessageIDConstants.ADDNEWNODEREQUEST)
        {
        }
    }
}
