/*
 * Support request message carrying a player id, name, email, mobile, subject and message text,
 * sent under a literal message id rather than a MessageIDConstants entry.
 */
namespace Messages
{
    public class SupportRequest : BaseMessage
    {
        public long playerID { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string mobile { get; set; }
        public string subject { get; set; }
        public string message { get; set; }

        public SupportRequest() : base(-1, 1, "", 900003)
        {

        }
    }
}
