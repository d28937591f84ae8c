/*
 * Message naming one recipient by recepientId, plus an institution id, under the
 * INITIATESINGLECHAT id.
 */
namespace Messages
{
    public class InitiateSingleChat : BaseMessage
    {
        public long recepientId { get; set; }
        public int institutionId { get; set; }

        public InitiateSingleChat() : base(-1, 1, "", MessageIDConstants.INITIATESINGLECHAT)
        {

        }
    }
}
