// Game server stand-in (not rebuilt), puzzles: the list, posting, solving, variations, discussion and its chat: answers computed from the requests and data.json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> puzzleHandlers = new Dictionary<int, Handler>()
        {
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> PuzzleAtLogin(Connection connection, JObject player, JObject login)
        {
            return new List<JObject>();
        }
    }
}
