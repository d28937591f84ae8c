/*
 * Extends the BasePlayer description with the time taken, a status code and the player's own
 * score.
 */
namespace Messages
{
    public class BaseSolvePlayer : BasePlayer
    {
        public long timeTaken { get; set; }
        public int status { get; set; }
        public int myScore { get; set; }

        public BaseSolvePlayer(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
