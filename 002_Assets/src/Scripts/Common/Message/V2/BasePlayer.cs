/*
 * Base message describing a player: name, rating, an fbId value, a coach flag, picture and package
 * types, and the institutions the player belongs to. BaseSolvePlayer and PlayerChat build on it.
 */
using System.Collections.Generic;

namespace Messages
{
    public class BasePlayer : BaseMessage
    {
        public string name { get; set; }
        public int rating { get; set; }
        public long fbId { get; set; }
        public bool isCoach { get; set; }
        public int profilePicType { get; set; }
        public List<int> institutionIdList { get; set; }
        public int packageType { get; set; }

        public BasePlayer(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
