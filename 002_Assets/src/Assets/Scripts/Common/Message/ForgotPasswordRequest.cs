/*
 * Forgot-password request and response messages. The request carries an email address and the
 * response a success flag. Each constructor passes playerId -1, appNo 1, an empty sessionId and
 * its own literal message id to BaseMessage.
 */
namespace Messages
{
    public class ForgotPasswordRequest : BaseMessage
    {
        public string email { get; set; }

        public ForgotPasswordRequest() : base(-1, 1, "", 900001)
        {

        }
    }

    public class ForgotPasswordResponse : BaseMessage
    {
        public bool success { get; set; }

        public ForgotPasswordResponse() : base(-1, 1, "", 900002)
        {

        }
    }
}
