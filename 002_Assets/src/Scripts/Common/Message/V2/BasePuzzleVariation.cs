/*
 * Base message for one puzzle variation. It holds its move names and move notations as single
 * strings, a variation name and a validity flag.
 */
namespace Messages
{
    public class BasePuzzleVariation : BaseMessage
    {
        public string moveNames { get; set; }
        public string moveNotations { get; set; }
        public string variationName { get; set; }
        public bool isValid { get; set; }

        public BasePuzzleVariation(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
