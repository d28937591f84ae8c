// Game server stand-in (not rebuilt), chat groups and their messages: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> chatHandlers = new Dictionary<int, Handler>()
        {
            { 1200002, OnSendChat },
            { 1200007, OnRequestChatGroup },
            { 1200012, OnAddUserToGroup },
            { 1200013, OnMakeUserAdmin },
            { 1200014, OnRemoveUserAdmin },
            { 1200015, OnExitGroup },
            { 1200016, OnRemoveUserFromGroup },
            { 1200017, OnInitiateSingleChat },
            { 1200018, OnCreateGroup },
        };

        // the messages of the player's groups that a login brings: the last ones of each group
        private const int RECENT_CHATS = 20;

        // pushed to the player at login, once CurrentGameInfo has ended the client's login
        private static List<JObject> ChatAtLogin(Connection connection, JObject player, JObject login)
        {
            long playerId = (long)player["playerId"];
            JObject groupList = NewMessage(1200004, login);
            groupList["chatGroupList"] = new JArray(((JArray)data["chatGroups"]).Cast<JObject>()
                .Where(g => ((JArray)g["members"]).Any(m => (long)m == playerId))
                .Select(g => ChatGroupMessage(g, login)));
            JObject chatList = NewMessage(1200003, login);
            chatList["chatList"] = new JArray(ChatGroups().Where(g => Members(g).Contains(playerId))
                .SelectMany(g => Chats().Where(c => (long)c["groupId"] == (long)g["groupId"]).TakeLast(RECENT_CHATS))
                .Select(c => SingleChatMessage(c, login)));
            return new List<JObject> { groupList, chatList };
        }

        // SendChat (1200002): a member's message, to every member of the group
        private static List<JObject> OnSendChat(Connection connection, JObject request)
        {
            JObject group = ChatGroups().FirstOrDefault(g => (long)g["groupId"] == (long)request["groupId"]);
            if (group != null && Members(group).Contains(connection.PlayerId) && ((string)request["message"] ?? "").Length > 0)
            {
                PostChat(group, connection.PlayerId, 1, (string)request["message"]);
            }
            return new List<JObject>();
        }

        // stores a message of the group (chatType as MessageDataConstants.SingleChatType; a game link with type 9)
        // and relays it as SingleChat (1200001) to every member online, the sender included
        private static JObject PostChat(JObject group, long ownerId, int chatType, string message, JObject gameLink = null)
        {
            JObject chat = new JObject
            {
                ["chatId"] = Chats().Select(c => (long)c["chatId"]).DefaultIfEmpty(0).Max() + 1,
                ["groupId"] = group["groupId"],
                ["ownerId"] = ownerId,
                ["chatType"] = chatType,
                ["message"] = message,
                ["sentTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            if (gameLink != null)
            {
                chat["gameLink"] = gameLink;
            }
            ((JArray)data["chats"]).Add(chat);
            JObject singleChat = SingleChatMessage(chat, new JObject());
            foreach (long member in Members(group))
            {
                SendTo(member, singleChat);
            }
            return chat;
        }

        // RequestChatGroup (1200007): the group as it is now (a player who left it finds himself no longer in it)
        private static List<JObject> OnRequestChatGroup(Connection connection, JObject request)
        {
            JObject group = ChatGroups().FirstOrDefault(g => (long)g["groupId"] == (long)request["groupId"]);
            return group != null ? One(ChatGroupMessage(group, request)) : new List<JObject>();
        }

        // InitiateSingleChat (1200017): the one-to-one group of the two players, made on the first request
        private static List<JObject> OnInitiateSingleChat(Connection connection, JObject request)
        {
            long playerId = connection.PlayerId;
            long recepientId = (long)request["recepientId"];
            JObject group = ChatGroups().FirstOrDefault(g => (bool)g["isSingleUser"]
                && Members(g).Contains(playerId) && Members(g).Contains(recepientId));
            if (group == null)
            {
                group = NewChatGroup((int)request["institutionId"], "", true, playerId);
                ((JArray)group["members"]).Add(recepientId);
                // the other player has the group before its first message
                SendTo(recepientId, ChatGroupMessage(group, request));
            }
            return One(ChatGroupMessage(group, request));
        }

        // CreateGroup (1200018): a new group with its creator as member and admin
        private static List<JObject> OnCreateGroup(Connection connection, JObject request)
        {
            JObject group = NewChatGroup((int)request["institutionId"], (string)request["groupName"], false, connection.PlayerId);
            group["groupImage"] = request["groupImage"];
            SendTo(connection.PlayerId, ChatGroupMessage(group, request));
            PostChat(group, connection.PlayerId, 7, Name(connection.PlayerId) + " created the group '" + group["groupName"] + "'");
            return new List<JObject>();
        }

        // AddUserToGroup (1200012): an admin adds players; the updated group to its members
        private static List<JObject> OnAddUserToGroup(Connection connection, JObject request)
        {
            JObject group = AdminGroup(connection, request);
            List<long> added = ((JArray)request["userIdList"]).Select(u => (long)u).Where(u => group != null && FindPlayerById(u) != null && !Members(group).Contains(u)).ToList();
            if (added.Count > 0)
            {
                foreach (long userId in added)
                {
                    ((JArray)group["members"]).Add(userId);
                }
                ChangeGroup(group, connection.PlayerId, 2, Name(connection.PlayerId) + " added " + string.Join(", ", added.Select(Name)), request);
            }
            return new List<JObject>();
        }

        // MakeUserAdmin (1200013) and RemoveUserAdmin (1200014): an admin changes a member's rights
        private static List<JObject> OnMakeUserAdmin(Connection connection, JObject request)
        {
            return SetAdmin(connection, request, true);
        }

        private static List<JObject> OnRemoveUserAdmin(Connection connection, JObject request)
        {
            return SetAdmin(connection, request, false);
        }

        private static List<JObject> SetAdmin(Connection connection, JObject request, bool admin)
        {
            JObject group = AdminGroup(connection, request);
            long userId = (long)request["userId"];
            if (group != null && Members(group).Contains(userId))
            {
                JArray admins = (JArray)group["adminList"];
                admins.Where(a => (long)a == userId).ToList().ForEach(a => a.Remove());
                if (admin)
                {
                    admins.Add(userId);
                }
                ChangeGroup(group, 0, 0, null, request);
            }
            return new List<JObject>();
        }

        // ExitGroup (1200015): the player leaves the group
        private static List<JObject> OnExitGroup(Connection connection, JObject request)
        {
            JObject group = ChatGroups().FirstOrDefault(g => (long)g["groupId"] == (long)request["groupId"]);
            if (group != null && Members(group).Contains(connection.PlayerId))
            {
                RemoveMember(group, connection.PlayerId, 4, Name(connection.PlayerId) + " left", request);
            }
            return new List<JObject>();
        }

        // RemoveUserFromGroup (1200016): an admin removes a member
        private static List<JObject> OnRemoveUserFromGroup(Connection connection, JObject request)
        {
            JObject group = AdminGroup(connection, request);
            long userId = (long)request["userId"];
            if (group != null && Members(group).Contains(userId))
            {
                RemoveMember(group, userId, 3, Name(connection.PlayerId) + " removed " + Name(userId), request);
            }
            return new List<JObject>();
        }

        // the member is out: the group without him to him (his client drops it) and to the members left
        private static void RemoveMember(JObject group, long userId, int chatType, string message, JObject request)
        {
            ((JArray)group["members"]).Where(m => (long)m == userId).ToList().ForEach(m => m.Remove());
            ((JArray)group["adminList"]).Where(a => (long)a == userId).ToList().ForEach(a => a.Remove());
            SendTo(userId, ChatGroupMessage(group, request));
            ChangeGroup(group, userId, chatType, message, request);
        }

        // the changed group to its members, after the message that tells them of the change (none for rights)
        private static void ChangeGroup(JObject group, long ownerId, int chatType, string message, JObject request)
        {
            if (message != null)
            {
                PostChat(group, ownerId, chatType, message);
            }
            JObject changed = ChatGroupMessage(group, request);
            foreach (long member in Members(group))
            {
                SendTo(member, changed);
            }
        }

        // the group of the request if the player is one of its admins
        private static JObject AdminGroup(Connection connection, JObject request)
        {
            return ChatGroups().FirstOrDefault(g => (long)g["groupId"] == (long)request["groupId"]
                && ((JArray)g["adminList"]).Any(a => (long)a == connection.PlayerId));
        }

        private static string Name(long playerId)
        {
            return (string)FindPlayerById(playerId)["name"];
        }

        private static IEnumerable<JObject> Chats()
        {
            return ((JArray)data["chats"]).Cast<JObject>();
        }

        private static IEnumerable<JObject> ChatGroups()
        {
            return ((JArray)data["chatGroups"]).Cast<JObject>();
        }

        private static List<long> Members(JObject group)
        {
            return ((JArray)group["members"]).Select(m => (long)m).ToList();
        }

        // a new group kept while the server runs, with its first member as its admin (none in a one-to-one group)
        private static JObject NewChatGroup(int institutionId, string groupName, bool isSingleUser, long playerId)
        {
            JObject group = new JObject
            {
                ["groupId"] = ChatGroups().Select(g => (long)g["groupId"]).DefaultIfEmpty(0).Max() + 1,
                ["institutionId"] = institutionId,
                ["groupName"] = groupName,
                ["isSingleUser"] = isSingleUser,
                ["members"] = new JArray(playerId),
                ["adminList"] = isSingleUser ? new JArray() : new JArray(playerId),
            };
            ((JArray)data["chatGroups"]).Add(group);
            return group;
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

        // SingleChat (1200001): a stored message with its owner as PlayerChat
        private static JObject SingleChatMessage(JObject chat, JObject request)
        {
            JObject message = NewMessage(1200001, request);
            message.Merge(chat);
            message.Remove("ownerId");
            message["chatOwner"] = PlayerChatMessage(FindPlayerById((long)chat["ownerId"]), request);
            return message;
        }

        private static JObject PlayerChatMessage(JObject player, JObject request)
        {
            return PlayerMessage((long)player["playerId"], 1200009, request);
        }
    }
}
