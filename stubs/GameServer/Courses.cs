// Game server stand-in (not rebuilt), courses: the coach's database tree, questions, assignments to batches, answers, scores, discussion, dashboards: answers computed from the requests and data.json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> courseHandlers = new Dictionary<int, Handler>()
        {
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> CourseAtLogin(Connection connection, JObject player, JObject login)
        {
            return new List<JObject>();
        }
    }
}
