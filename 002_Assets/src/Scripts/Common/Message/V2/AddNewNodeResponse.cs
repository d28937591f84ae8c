/*
 * Response message that returns a FileStructureNode, sent under the ADDNEWNODERESPONSE id.
 */
namespace Messages
{
    public class AddNewNodeResponse : BaseMessage
    {
        public FileStructureNode newNode { get; set; }
        public AddNewNodeResponse() : base(-1, 1, "", MessageIDConstants.ADDNEWNODERESPONSE)
        {
        }
    }
}
