/*
 * Base message describing a game setup. It holds the game type, name, duration and increment,
 * whether move time counts, the computer level, and variation and sub-variation codes. Header
 * values come from subclasses.
 */
namespace Messages
{
    public class BaseGameTemplate : BaseMessage
    {
        public int gameType { get; set; }
        public string name { get; set; }
        public long duration { get; set; }
        public long incrementTime { get; set; }
        public bool isMoveTimeConsidered { get; set; }
        public int computerLevel { get; set; }
        public int gameVariation { get; set; }
        public int gameSubVariation { get; set; }

        public BaseGameTemplate(long playerId, int appNo, string sessionId, int messageId) : base(playerId, appNo, sessionId, messageId)
        {

        }
    }
}
