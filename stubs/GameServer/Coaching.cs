// Game server stand-in (not rebuilt), online coaching: sessions, and the coaching table relayed to its members: answers computed from the requests and data.json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> coachingHandlers = new Dictionary<int, Handler>()
        {
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> CoachingAtLogin(Connection connection, JObject player, JObject login)
        {
            return new List<JObject>();
        }
    }
}
