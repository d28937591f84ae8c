// Game server stand-in (not rebuilt), wars and live games: their boards, moves, clocks, chat, draw, resign, team votes, the computer's moves: answers computed from the requests and data.json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> gameHandlers = new Dictionary<int, Handler>()
        {
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> GameAtLogin(Connection connection, JObject player, JObject login)
        {
            return new List<JObject>();
        }
    }
}
