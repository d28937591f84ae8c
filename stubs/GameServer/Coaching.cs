// Game server stand-in (not rebuilt), online coaching: sessions (each started at its time), and the coaching table relayed to its members: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> coachingHandlers = new Dictionary<int, Handler>()
        {
            { 1800002, OnMyOnlineCoachingRequest },
            { 1800004, OnCreateCoachingSessionRequest },
            { 1800006, OnUpdateCoachingRequest },
            { 1800008, OnDeleteCoachingRequest },
            { 1800012, OnPlayerCoachingJoin },
            { 1800014, OnCoachingTable }, { 1800015, OnCoachingTable }, { 1800016, OnCoachingTable }, { 1800017, OnCoachingTable },
            { 1800018, OnCoachingTable }, { 1800019, OnCoachingTable }, { 1800020, OnCoachingTable }, { 1800021, OnCoachingTable }, { 1800022, OnCoachingTable },
            { 1800023, OnCoachingTable }, { 1800024, OnCoachingTable }, { 1800025, OnCoachingTable }, { 1800026, OnCoachingTable },
            { 1800027, OnCoachingTable }, { 1800028, OnCoachingTable }, { 1800029, OnCoachingTable }, { 1800048, OnCoachingTable },
            { 1800049, OnCoachingTable }, { 1800053, OnCoachingTable }, { 1800054, OnCoachingTable }, { 1800055, OnCoachingTable },
            { 1800056, OnCoachingTable }, { 1800057, OnCoachingTable }, { 1800058, OnCoachingTable },
        };

        private const string JAVA_DATE = "yyyy-MM-dd HH:mm:ss.0";
        // a PGN as the client sends it, LZMA-compressed in the SDK helper's layout (5 property bytes, the length, the data): the empty one
        private static readonly string EMPTY_PGN = Convert.ToBase64String(new byte[] { 0x5D, 0, 0, 0x10, 0, 0, 0, 0, 0, 0, 0, 0, 0 });

        // the running sessions: coachingID -> what the coaching table holds while it runs (its members, board, media, chat)
        private static readonly Dictionary<long, JObject> coachingTables = new Dictionary<long, JObject>();
        // a session starts at its time: checked every second
        private static readonly Timer coachingTimer = new Timer(StartDueCoachings, null, 1000, 1000);

        // the running session that the player is a member of, taken back in at login (CurrentGameInfo.coachingID)
        private static long RunningCoachingOf(long playerId)
        {
            return coachingTables.Where(t => ((JArray)t.Value["members"]).Any(m => (long)m == playerId)).Select(t => t.Key).FirstOrDefault();
        }

        private static IEnumerable<JObject> CoachingSessions()
        {
            return ((JArray)data["coachingSessions"]).Cast<JObject>();
        }

        private static JObject FindCoachingSession(long coachingID)
        {
            return CoachingSessions().FirstOrDefault(s => (long)s["coachingID"] == coachingID);
        }

        private static bool IsCoach(JObject session, long playerId)
        {
            return ((JArray)session["coachList"]).Any(p => (long)p == playerId);
        }

        // the coaches a coach picked, with that coach (the popup offers only the others)
        private static JArray WithCoach(JArray coachList, long playerId)
        {
            if (!coachList.Any(p => (long)p == playerId))
            {
                coachList.Insert(0, playerId);
            }
            return coachList;
        }

        private static bool IsCoachingMember(JObject session, long playerId)
        {
            return CoachingMembers(session).Contains(playerId);
        }

        // OnlineScheduleListItem (1800001), with the time left to its start
        private static JObject CoachingItem(JObject session, JObject request)
        {
            JObject item = NewMessage(1800001, request);
            item.Merge(session);
            item["timeInMilli"] = Math.Max(0, (long)(CoachingStart(session) - DateTime.Now).TotalMilliseconds);
            return item;
        }

        // the session's start time (now when it has none)
        private static DateTime CoachingStart(JObject session)
        {
            DateTime start;
            return DateTime.TryParseExact((string)session["scheduledTime"], JAVA_DATE, null, System.Globalization.DateTimeStyles.None, out start) ? start : DateTime.Now;
        }

        // the session's coaches and invited players
        private static IEnumerable<long> CoachingMembers(JObject session)
        {
            return ((JArray)session["coachList"]).Concat((JArray)session["invitedPlayers"]).Select(p => (long)p).Distinct();
        }

        // the message to each of the members (but the sender, unless asked), as the sender sent it
        private static void SendToCoachingMembers(IEnumerable<long> members, JObject message, long sender, bool includeSender)
        {
            foreach (long member in members)
            {
                Connection connection;
                if ((includeSender || member != sender) && connections.TryGetValue(member, out connection))
                {
                    connection.Send(message);
                }
            }
        }

        private static List<JObject> OnMyOnlineCoachingRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject response = NewMessage(1800003, request);
            response["itemList"] = new JArray(CoachingSessions().Where(s => IsCoachingMember(s, playerId)).Select(s => CoachingItem(s, request)));
            return One(response);
        }

        private static List<JObject> OnCreateCoachingSessionRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JArray coachList = WithCoach((JArray)request["coachList"], playerId);
            string scheduledTime = (string)request["scheduledTime"];
            JObject session = new JObject
            {
                ["coachingID"] = CoachingSessions().Select(s => (long)s["coachingID"]).DefaultIfEmpty(0).Max() + 1,
                ["topic"] = request["topic"],
                ["scheduledTime"] = string.IsNullOrEmpty(scheduledTime) ? DateTime.Now.ToString(JAVA_DATE) : scheduledTime,
                ["status"] = 0,
                ["invitedPlayers"] = request["invitedPlayers"],
                ["optOutPlayers"] = new JArray(),
                ["coachList"] = coachList,
                ["timeTaken"] = 0,
                ["timeDuration"] = request["timeDuration"],
            };
            ((JArray)data["coachingSessions"]).Add(session);

            JObject response = NewMessage(1800005, request);
            response["coachingItem"] = CoachingItem(session, request);
            SendToCoachingMembers(CoachingMembers(session), response, playerId, false);
            if (string.IsNullOrEmpty(scheduledTime))
            {
                // Start Now: the session starts after the answer
                connection.Send(response);
                StartCoaching(session, request);
                return new List<JObject>();
            }
            return One(response);
        }

        private static List<JObject> OnUpdateCoachingRequest(Connection connection, JObject request)
        {
            JObject item = (JObject)request["coachingItem"];
            JObject session = FindCoachingSession((long)item["coachingID"]);
            if (session == null || !IsCoach(session, (long)request["playerId"]))
            {
                return new List<JObject>();
            }
            foreach (string field in new[] { "topic", "scheduledTime", "invitedPlayers", "timeDuration" })
            {
                session[field] = item[field];
            }
            session["coachList"] = WithCoach((JArray)item["coachList"], (long)request["playerId"]);
            if (string.IsNullOrEmpty((string)session["scheduledTime"]))
            {
                session["scheduledTime"] = DateTime.Now.ToString(JAVA_DATE);
            }
            JObject response = NewMessage(1800007, request);
            response["coachingItem"] = CoachingItem(session, request);
            SendToCoachingMembers(CoachingMembers(session), response, (long)request["playerId"], false);
            return One(response);
        }

        private static List<JObject> OnDeleteCoachingRequest(Connection connection, JObject request)
        {
            JObject session = FindCoachingSession((long)request["coachingID"]);
            if (session == null || !IsCoach(session, (long)request["playerId"]))
            {
                return new List<JObject>();
            }
            session.Remove();
            JObject response = NewMessage(1800009, request);
            response["coachingID"] = request["coachingID"];
            SendToCoachingMembers(CoachingMembers(session), response, (long)request["playerId"], false);
            return One(response);
        }

        // the sessions whose time has come start
        private static void StartDueCoachings(object state)
        {
            lock (dataLock)
            {
                foreach (JObject session in CoachingSessions().Where(s => (int)s["status"] == 0 && !coachingTables.ContainsKey((long)s["coachingID"]) && CoachingStart(s) <= DateTime.Now).ToList())
                {
                    StartCoaching(session, new JObject());
                }
            }
        }

        // the session starts: its table is set up for its members, and each member who is online gets StartOnlineCoaching
        private static void StartCoaching(JObject session, JObject request)
        {
            long coachingID = (long)session["coachingID"];
            JObject table = new JObject
            {
                ["members"] = new JArray(CoachingMembers(session)),
                ["startTime"] = DateTime.Now,
                ["boardState"] = new JObject
                {
                    ["coachingID"] = coachingID,
                    ["controllingCoachID"] = ((JArray)session["coachList"]).First(),
                    ["fen"] = START_FEN,
                    ["topic"] = session["topic"],
                    ["coachPgnSoFar"] = EMPTY_PGN,
                    ["studentPgnSoFar"] = EMPTY_PGN,
                    ["selectedLink"] = "",
                    ["arrowsList"] = new JArray(),
                    ["isWhiteAtTheBottom"] = true,
                    ["selectedSquare"] = null,
                },
                ["isLive"] = false,
                ["muteMembers"] = false,
                ["switchOffMembersVideo"] = false,
                ["unmutedPlayers"] = new JArray(),
                ["mutedCoaches"] = new JArray(),
                ["videoOffCoaches"] = new JArray(),
                ["raisedHandList"] = new JArray(),
                ["chatList"] = new JArray(),
            };
            coachingTables[coachingID] = table;

            JObject start = NewMessage(1800013, request);
            start["coachingItem"] = CoachingItem(session, request);
            start["boardState"] = NewMessage(1800058, request);
            ((JObject)start["boardState"]).Merge(table["boardState"]);
            foreach (long member in CoachingMembers(session))
            {
                SendTo(member, start);
            }
        }

        // a member of the running session (a new login) is taken back in; before its start time a join starts nothing
        private static List<JObject> OnPlayerCoachingJoin(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject session = FindCoachingSession((long)request["coachingID"]);
            JObject table;
            if (session == null || !IsCoachingMember(session, playerId) || !coachingTables.TryGetValue((long)session["coachingID"], out table))
            {
                return new List<JObject>();
            }

            JObject boardState = NewMessage(1800058, request);
            boardState.Merge(table["boardState"]);
            JObject reconnection = NewMessage(1800059, request);
            reconnection["coachingItem"] = CoachingItem(session, request);
            reconnection["boardState"] = boardState;
            foreach (string field in new[] { "isLive", "muteMembers", "switchOffMembersVideo", "unmutedPlayers", "mutedCoaches", "videoOffCoaches", "raisedHandList", "chatList" })
            {
                reconnection[field] = table[field];
            }
            reconnection["peepSelectedUserId"] = 0;
            reconnection["usersPeepingMySession"] = new JArray();
            return One(reconnection);
        }

        // an action on the coaching table: kept in the table's state and passed on to the others at the table as it happens
        private static List<JObject> OnCoachingTable(Connection connection, JObject request)
        {
            int messageId = (int)request["messageId"];
            long playerId = (long)request["playerId"];
            long coachingID = (long?)(request["coachingID"] ?? request["coachindID"] ?? request["sourceID"]) ?? 0;
            JObject session = FindCoachingSession(coachingID);
            JObject table;
            if (session == null || !coachingTables.TryGetValue(coachingID, out table) || !IsCoachingMember(session, playerId))
            {
                return new List<JObject>();
            }
            JObject board = (JObject)table["boardState"];
            switch (messageId)
            {
                case 1800014: board["fen"] = request["fen"]; board["coachPgnSoFar"] = EMPTY_PGN; board["selectedLink"] = ""; break;
                case 1800017: board["selectedLink"] = request["selectedLink"]; break;
                case 1800020: board["coachPgnSoFar"] = request["pgn"]; return new List<JObject>();
                case 1800021: board["studentPgnSoFar"] = request["pgn"]; break;
                case 1800022: ((JArray)board["arrowsList"]).Add(request["arrow"]); break;
                case 1800023:
                    foreach (JToken arrow in ((JArray)board["arrowsList"]).Where(a => request["squareNameList"].Any(s => (string)s == (string)a["squareNames"])).ToList())
                    {
                        arrow.Remove();
                    }
                    break;
                case 1800024: board["isWhiteAtTheBottom"] = request["whiteAtTheBottom"]; break;
                case 1800025: board["selectedSquare"] = request.DeepClone(); break;
                case 1800026: table["muteMembers"] = request["mute"]; ((JArray)table["unmutedPlayers"]).Clear(); break;
                case 1800027: table["switchOffMembersVideo"] = request["isVideoOff"]; break;
                case 1800028: SetMember(table, "unmutedPlayers", (long)request["selectedPlayerId"], !(bool)request["mute"]); break;
                case 1800029: SetMember(table, "raisedHandList", (long)request["raisedHandUser"], (bool)request["raiseStatus"]); break;
                case 1800053: board["controllingCoachID"] = request["controllingCoachID"]; break;
                case 1800054: table["isLive"] = request["isLive"]; break;
                case 1800055: board["topic"] = request["topic"]; break;
                case 1800056: SetMember(table, "mutedCoaches", (long)request["coachID"], (bool)request["mute"]); break;
                case 1800057: SetMember(table, "videoOffCoaches", (long)request["coachID"], (bool)request["isVideoOff"]); break;
                case 1800058:
                    foreach (JProperty field in request.Properties().Where(p => board[p.Name] != null))
                    {
                        board[field.Name] = field.Value;
                    }
                    break;
                case 1800048:
                    // the chat goes to all, the sender too, with its id
                    request["chatId"] = ((JArray)table["chatList"]).Count + 1;
                    ((JArray)table["chatList"]).Add(request);
                    SendToCoachingMembers(table["members"].Select(m => (long)m), request, playerId, true);
                    return new List<JObject>();
                case 1800049:
                    // the end goes to all; the session is completed
                    session["status"] = 1;
                    session["timeTaken"] = (long)(DateTime.Now - (DateTime)table["startTime"]).TotalMilliseconds;
                    coachingTables.Remove(coachingID);
                    SendToCoachingMembers(table["members"].Select(m => (long)m), request, playerId, true);
                    return new List<JObject>();
            }
            SendToCoachingMembers(table["members"].Select(m => (long)m), request, playerId, false);
            return new List<JObject>();
        }

        private static void SetMember(JObject table, string list, long playerId, bool isIn)
        {
            JArray players = (JArray)table[list];
            players.Where(p => (long)p == playerId).ToList().ForEach(p => p.Remove());
            if (isIn)
            {
                players.Add(playerId);
            }
        }
    }
}
