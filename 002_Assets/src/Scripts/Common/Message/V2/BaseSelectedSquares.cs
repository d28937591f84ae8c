/*
 * Base message pairing a list of square names with a list of mark colours. The two lists are
 * separate, and nothing here keeps their lengths equal.
 */
using System.Collections.Generic;

namespace Messages
{
    public class BaseSelectedSquares : BaseMessage
    {
        public List<string> squareNameList { get; set; }
        public List<string> markColorList { get; set; }
        public BaseSelectedSquares(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
