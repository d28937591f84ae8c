/*
 * Base message describing a game link. It holds two team player lists, the current position as a
 * FEN string, link and join status codes, a nested game template, and rating, expiry, result and
 * completion values, plus the groups the link targets. The constructor passes all four header
 * values through, and every list starts null.
 */
using System.Collections.Generic;

namespace Messages
{
    public class BaseGameLink : BaseMessage
    {
        public long gameLinkId { get; set; }
        public string description { get; set; }
        public List<BasePlayer> teamAPlayers { get; set; }
        public List<BasePlayer> teamBPlayers { get; set; }
        public string currentFen { get; set; }
        public int linkStatus { get; set; }
        public int joinStatus { get; set; }
        public BaseGameTemplate gameTemplate { get; set; }
        public int institutionId { get; set; }
        public bool isRated { get; set; }
        public long expiryTime { get; set; }
        public long runningBoardId { get; set; }
        public int winTeam { get; set; }
        public int winType { get; set; }
        public long completedTime { get; set; }
        /// <summary>
        /// selectedGroupNames and selectedGroupList are kept as separate lists, and nothing here
        /// keeps them the same length or order.
        /// </summary>
        public List<string> selectedGroupNames { get; set; }
        public List<long> selectedGroupList { get; set; }
        public int computerLevel { get; set; }

        public BaseGameLink(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
