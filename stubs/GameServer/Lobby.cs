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
            { 1100018, OnUserPreferences },
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> LobbyAtLogin(Connection connection, JObject player, JObject login)
        {
            return new List<JObject>();
        }

        // UserPreferences: kept for the player's next login; no answer
        private static List<JObject> OnUserPreferences(Connection connection, JObject request)
        {
            FindPlayerById(connection.PlayerId)["notification"] = request["notification"];
            return new List<JObject>();
        }
    }
}
