// Game server stand-in (not rebuilt), the lobby: settings, profiles, progress, academies, leaderboard, season end, rate us, members, support, app update: answers computed from the requests and data.json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> lobbyHandlers = new Dictionary<int, Handler>()
        {
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> LobbyAtLogin(Connection connection, JObject player, JObject login)
        {
            return new List<JObject>();
        }
    }
}
