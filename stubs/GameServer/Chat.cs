// Game server stand-in (not rebuilt), chat groups and their messages: answers computed from the requests and data.json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> chatHandlers = new Dictionary<int, Handler>()
        {
        };

        // pushed to the player at login, before CurrentGameInfo ends the client's login
        private static List<JObject> ChatAtLogin(Connection connection, JObject player, JObject login)
        {
            long playerId = (long)player["playerId"];
            JObject groupList = NewMessage(1200004, login);
            groupList["chatGroupList"] = new JArray(((JArray)data["chatGroups"]).Cast<JObject>()
                .Where(g => ((JArray)g["members"]).Any(m => (long)m == playerId))
                .Select(g => ChatGroupMessage(g, login)));
            return One(groupList);
        }

        // ChatGroup (1200005): the group with its members as PlayerChat, coaches marked
        private static JObject ChatGroupMessage(JObject group, JObject request)
        {
            JObject message = NewMessage(1200005, request);
            message["groupId"] = group["groupId"];
            message["institutionId"] = group["institutionId"];
            message["groupName"] = group["groupName"];
            message["isSingleUser"] = group["isSingleUser"];
            message["adminList"] = group["adminList"];
            message["groupImage"] = group["groupImage"] ?? "";
            message["membersList"] = new JArray(((JArray)group["members"]).Select(m => FindPlayerById((long)m))
                .Where(p => p != null).Select(p => PlayerChatMessage(p, request)));
            return message;
        }

        private static JObject PlayerChatMessage(JObject player, JObject request)
        {
            JObject message = NewMessage(1200009, request);
            message["playerId"] = player["playerId"];
            message["name"] = player["name"];
            message["rating"] = player["rating"];
            message["fbId"] = player["fbId"] ?? 0;
            message["isCoach"] = (int)player["userType"] >= 2;
            message["profilePicType"] = player["profilePicType"];
            message["institutionIdList"] = new JArray(player["institutionId"]);
            message["packageType"] = player["packageType"];
            return message;
        }
    }
}
