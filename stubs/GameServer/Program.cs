// Stand-in for the game's server (not rebuilt): a console program that listens on 127.0.0.1 at the port of its
// first argument, reads the client's JSON messages separated by "&&&&" and answers each with the messages that
// the client's SocketMessageParser handles for it, built from the request and from data.json (players, passwords...).
// Each received message is printed as "<- json", each sent one as "-> json".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private const string DELIMITER = "&&&&";

        private static JObject data;
        private static readonly object dataLock = new object();
        // live session of each logged in player: playerId -> sessionId
        private static readonly Dictionary<long, string> sessions = new Dictionary<long, string>();
        // connection of each logged in player, told of another login
        private static readonly Dictionary<long, Connection> connections = new Dictionary<long, Connection>();

        private delegate List<JObject> Handler(Connection connection, JObject request);

        private static readonly Dictionary<int, Handler> handlers = new Dictionary<int, Handler>()
        {
            { 1000001, OnHeartbeat },
            { 900001, OnForgotPassword },
            { 1100001, OnLoginRequest },
            { 1100002, OnSocialLogin },
            { 1100052, OnSocialRegistrationConfirmResponse },
            { 1100006, OnMyInstitutionsRequest },
            { 1100008, OnUpdatePasswordRequest },
            { 1100013, OnAvailableGameTypesRequest },
            { 1100043, OnPlayerListRequest },
            { 1100053, OnSeasonEndRequest },
        };

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8443;
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
            data = JObject.Parse(File.ReadAllText(dataFile));
            foreach (Dictionary<int, Handler> area in new[] { lobbyHandlers, chatHandlers, gameHandlers, puzzleHandlers, courseHandlers, tournamentHandlers, coachingHandlers })
            {
                foreach (KeyValuePair<int, Handler> handler in area)
                {
                    handlers[handler.Key] = handler.Value;
                }
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port + " (data " + dataFile + ")");
            StartAdminModule(port + 1);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Connection connection = new Connection(client);
                new Thread(connection.Run) { IsBackground = true }.Start();
            }
        }

        #region Connection

        private class Connection
        {
            private readonly TcpClient client;
            private readonly NetworkStream stream;
            private readonly object sendLock = new object();
            public long PlayerId;

            public Connection(TcpClient client)
            {
                this.client = client;
                stream = client.GetStream();
            }

            public void Run()
            {
                Console.WriteLine("Client connected : " + client.Client.RemoteEndPoint);
                string messageData = "";
                byte[] buffer = new byte[8192];
                try
                {
                    int size;
                    while ((size = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        messageData += Encoding.UTF8.GetString(buffer, 0, size);
                        int index;
                        while ((index = messageData.IndexOf(DELIMITER, StringComparison.Ordinal)) >= 0)
                        {
                            string message = messageData.Substring(0, index);
                            messageData = messageData.Substring(index + DELIMITER.Length);
                            if (message.Trim().Length > 0)
                            {
                                OnMessage(message);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Connection error : " + e.Message);
                }
                Console.WriteLine("Client disconnected : player " + PlayerId);
                lock (dataLock)
                {
                    if (PlayerId > 0 && connections.TryGetValue(PlayerId, out Connection current) && current == this)
                    {
                        connections.Remove(PlayerId);
                    }
                }
                client.Close();
            }

            private void OnMessage(string message)
            {
                JObject request;
                try
                {
                    request = JObject.Parse(message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Not a JSON message : " + e.Message);
                    return;
                }

                int messageId = (int)request["messageId"];
                if (messageId != 1000001)
                {
                    Console.WriteLine("<- " + Masked(request));
                }

                Handler handler;
                if (!handlers.TryGetValue(messageId, out handler))
                {
                    Console.WriteLine("No answer for messageId " + messageId);
                    return;
                }

                List<JObject> responses;
                lock (dataLock)
                {
                    responses = handler(this, request);
                }
                foreach (JObject response in responses)
                {
                    Send(response);
                }
            }

            public void Send(JObject message)
            {
                string payload = message.ToString(Newtonsoft.Json.Formatting.None);
                if ((int)message["messageId"] != 1000001)
                {
                    Console.WriteLine("-> " + payload);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(payload + DELIMITER);
                lock (sendLock)
                {
                    try
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Send error : " + e.Message);
                    }
                }
            }
        }

        #endregion

        #region Handlers

        private static List<JObject> OnHeartbeat(Connection connection, JObject request)
        {
            JObject heartbeat = NewMessage(1000001, request);
            heartbeat["pingId"] = request["pingId"] ?? 0;
            return One(heartbeat);
        }

        private static List<JObject> OnForgotPassword(Connection connection, JObject request)
        {
            JObject response = NewMessage(900002, request);
            response["success"] = FindPlayer((string)request["email"], null) != null;
            return One(response);
        }

        private static List<JObject> OnLoginRequest(Connection connection, JObject request)
        {
            string email = (string)request["email"];
            string mobile = (string)request["mobile"];
            string password = (string)request["password"];
            JObject player = FindPlayer(email, mobile);

            if (!(bool)request["isLogin"])
            {
                // registration
                if (player != null)
                {
                    return One(LoginFailure(request, "Registration Error", "This Email Address or Mobile Number is already registered."));
                }
                player = AddPlayer(email, mobile, password, "", 0);
            }
            else if (player == null || (string)player["password"] != password)
            {
                return One(LoginFailure(request, "Login Error", "Incorrect Email Address or Password."));
            }

            return LoginPlayer(connection, player, request);
        }

        private static List<JObject> OnSocialLogin(Connection connection, JObject request)
        {
            long fbId = (long)request["fbId"];
            string email = (string)request["email"];
            JObject player = ((JArray)data["players"]).Cast<JObject>().FirstOrDefault(p => fbId > 0 && (long?)p["fbId"] == fbId)
                ?? FindPlayer(email, null);

            if (player == null)
            {
                if (string.IsNullOrEmpty(email))
                {
                    // the player's e-mail is needed to register
                    JObject confirm = NewMessage(1100051, request);
                    confirm["email"] = "";
                    confirm["mobile"] = request["mobile"] ?? "";
                    return One(confirm);
                }
                player = AddPlayer(email, (string)request["mobile"], "", (request["firstName"] + " " + request["lastName"]).Trim(), fbId);
            }
            return LoginPlayer(connection, player, request);
        }

        private static List<JObject> OnSocialRegistrationConfirmResponse(Connection connection, JObject request)
        {
            JObject loginData = (JObject)request["loginData"];
            loginData["sessionId"] = request["sessionId"];
            return OnSocialLogin(connection, loginData);
        }

        private static List<JObject> OnMyInstitutionsRequest(Connection connection, JObject request)
        {
            JObject player = FindPlayerById((long)request["playerId"]);
            JObject response = NewMessage(1100007, request);
            response["institutionList"] = new JArray(((JArray)data["institutions"]).Cast<JObject>()
                .Where(i => player != null && InstitutionIds(player).Contains((int)i["institutionId"]))
                .Select(i => InstitutionMessage(i, request)));
            return One(response);
        }

        private static List<JObject> OnUpdatePasswordRequest(Connection connection, JObject request)
        {
            JObject player = FindPlayerById((long)request["playerId"]);
            bool success = player != null && (string)player["password"] == (string)request["currPassword"];
            if (success)
            {
                player["password"] = request["newPassword"];
                player["isTemporaryPassword"] = false;
            }
            JObject response = NewMessage(1100009, request);
            response["success"] = success;
            return One(response);
        }

        private static List<JObject> OnAvailableGameTypesRequest(Connection connection, JObject request)
        {
            JObject response = NewMessage(1100014, request);
            response.Merge(data["availableGameTypes"]);
            return One(response);
        }

        private static List<JObject> OnPlayerListRequest(Connection connection, JObject request)
        {
            int institutionId = (int)request["institutionId"];
            JObject response = NewMessage(1100044, request);
            response["institutionId"] = institutionId;
            response["playerList"] = new JArray(((JArray)data["players"]).Cast<JObject>()
                .Where(p => institutionId == 0 || InstitutionIds(p).Contains(institutionId))
                .Select(p => PlayerProfile(p, request)));
            return One(response);
        }

        private static List<JObject> OnSeasonEndRequest(Connection connection, JObject request)
        {
            JObject response = NewMessage(1100054, request);
            response["seasonId"] = request["seasonId"];
            response["playerList"] = SeasonRanking((long)request["seasonId"], request);
            return One(response);
        }

        #endregion

        #region Login

        // LoginResponse (after the AppUpgrade offered to an older app), then the data the client keeps (ABFeatures,
        // UserPreferences, SeasonDetails, OnlineUserList), then CurrentGameInfo, which ends the client's login, then
        // what each area pushes at login; a player whose session is still live (a new connection of the same client)
        // gets ValidateSession instead, an app older than the minimum only the forced AppUpgrade.
        private static List<JObject> LoginPlayer(Connection connection, JObject player, JObject request)
        {
            long playerId = (long)player["playerId"];
            List<JObject> responses = new List<JObject>();

            string sessionId;
            sessions.TryGetValue(playerId, out sessionId);
            Connection previous;
            connections.TryGetValue(playerId, out previous);

            if (sessionId != null && sessionId == (string)request["sessionId"] && previous != connection)
            {
                connection.PlayerId = playerId;
                connections[playerId] = connection;
                JObject validate = NewMessage(1000002, request);
                validate["playerId"] = playerId;
                validate["deviceId"] = request["deviceDetails"]?["deviceId"] ?? "";
                return One(validate);
            }

            // an app older than the latest: the update offered first; older than the minimum: only the update
            JObject upgrade = AppUpgradeMessage(request);
            if (upgrade != null && (bool)upgrade["forcedUpdate"])
            {
                return One(upgrade);
            }
            if (upgrade != null)
            {
                responses.Add(upgrade);
            }

            if (previous != null && previous != connection)
            {
                JObject multipleLogin = NewMessage(1000004, request);
                multipleLogin["playerId"] = playerId;
                multipleLogin["header"] = "Multiple Login";
                multipleLogin["message"] = "You have logged in from another device.";
                previous.Send(multipleLogin);
                previous.PlayerId = 0;
            }

            sessionId = Guid.NewGuid().ToString("N");
            sessions[playerId] = sessionId;
            connection.PlayerId = playerId;
            connections[playerId] = connection;

            JObject institution = ((JArray)data["institutions"]).Cast<JObject>()
                .FirstOrDefault(i => (int)i["institutionId"] == LoginInstitutionId(player, request));

            JObject response = NewMessage(1100004, request);
            response["playerId"] = playerId;
            response["sessionId"] = sessionId;
            response["status"] = 0;
            response["name"] = player["name"];
            response["currentInstitution"] = institution != null ? InstitutionMessage(institution, request) : null;
            response["isTemporaryPassword"] = (bool?)player["isTemporaryPassword"] ?? false;
            response["userType"] = player["userType"];
            response["fbID"] = player["fbId"] ?? 0;
            response["tournamentEnabled"] = true;
            response["courseEnabled"] = true;
            response["isProfileDataFilled"] = IsProfileDataFilled(player);
            response["profilePicType"] = player["profilePicType"];
            response["packageType"] = player["packageType"];
            response["institutionIdList"] = new JArray(InstitutionIds(player));
            responses.Add(response);

            JObject abFeatures = NewMessage(1100012, response);
            abFeatures.Merge(data["abFeatures"]);
            responses.Add(abFeatures);

            JObject preferences = NewMessage(1100018, response);
            preferences["notification"] = player["notification"] ?? true;
            responses.Add(preferences);

            JObject season = NewMessage(1100023, response);
            season.Merge(data["season"]);
            responses.Add(season);

            JObject onlineUsers = NewMessage(1100066, response);
            onlineUsers["onlineUserList"] = new JArray(connections.Keys);
            responses.Add(onlineUsers);

            JObject game = ((JArray)data["games"]).Cast<JObject>()
                .FirstOrDefault(g => ((JArray)g["players"]).Any(p => (long)p == playerId));
            JObject gameInfo = NewMessage(1100011, response);
            gameInfo["boardId"] = game != null ? game["boardId"] : 0;
            gameInfo["coachingID"] = RunningCoachingOf(playerId);
            responses.Add(gameInfo);

            // what the real server pushes at login, area by area (after CurrentGameInfo: the client drops them while its login runs)
            responses.AddRange(LobbyAtLogin(connection, player, response));
            responses.AddRange(ChatAtLogin(connection, player, response));
            responses.AddRange(PuzzleAtLogin(connection, player, response));

            return responses;
        }

        // a failed login or registration: the client logs the player out and shows the message
        private static JObject LoginFailure(JObject request, string header, string message)
        {
            JObject failure = NewMessage(1000004, request);
            failure["header"] = header;
            failure["message"] = message;
            return failure;
        }

        #endregion

        #region Data

        private static JObject FindPlayer(string email, string mobile)
        {
            return ((JArray)data["players"]).Cast<JObject>().FirstOrDefault(p =>
                (!string.IsNullOrEmpty(email) && string.Equals((string)p["email"], email, StringComparison.OrdinalIgnoreCase))
                || (!string.IsNullOrEmpty(mobile) && (string)p["mobile"] == mobile));
        }

        private static JObject FindPlayerById(long playerId)
        {
            return ((JArray)data["players"]).Cast<JObject>().FirstOrDefault(p => (long)p["playerId"] == playerId);
        }

        // new players live as long as the server runs: data.json is not written
        private static JObject AddPlayer(string email, string mobile, string password, string name, long fbId)
        {
            JArray players = (JArray)data["players"];
            long playerId = players.Cast<JObject>().Select(p => (long)p["playerId"]).DefaultIfEmpty(0).Max() + 1;
            JObject player = new JObject
            {
                ["playerId"] = playerId,
                ["name"] = name.Length > 0 ? name : (email ?? mobile ?? "").Split('@')[0],
                ["email"] = email ?? "",
                ["mobile"] = mobile ?? "",
                ["password"] = password,
                ["userType"] = 1,
                ["packageType"] = 0,
                ["profilePicType"] = fbId > 0 ? 0 : -1,
                ["institutionId"] = (int)((JArray)data["institutions"])[0]["institutionId"],
                ["rating"] = 1200,
                ["fbId"] = fbId,
            };
            players.Add(player);
            // a new player is a member of the institution's default chat group
            int defaultGroupId = (int)((JArray)data["institutions"])[0]["defaultGroupId"];
            ((JArray)((JArray)data["chatGroups"]).Cast<JObject>().First(g => (int)g["groupId"] == defaultGroupId)["members"]).Add(playerId);
            return player;
        }

        private static JObject InstitutionMessage(JObject institution, JObject request)
        {
            JObject message = NewMessage(1100005, request);
            message.Merge(institution);
            return message;
        }

        private static JObject PlayerProfile(JObject player, JObject request)
        {
            JObject profile = NewMessage(1100038, request);
            profile["playerId"] = player["playerId"];
            profile["userType"] = player["userType"];
            profile["name"] = player["name"];
            profile["email"] = player["email"];
            profile["mobile1"] = player["mobile"];
            profile["mobile2"] = "";
            profile["packageName"] = (int)player["packageType"] > 0 ? "Premium" : "Free";
            profile["fbId"] = player["fbId"] ?? 0;
            profile["profilePicType"] = player["profilePicType"];
            return profile;
        }

        // a message with the BaseMessage fields, addressed to the request's player and session
        private static JObject NewMessage(int messageId, JObject request)
        {
            return new JObject
            {
                ["playerId"] = request["playerId"] ?? -1,
                ["appNo"] = request["appNo"] ?? 1,
                ["sessionId"] = request["sessionId"] ?? "",
                ["messageId"] = messageId,
            };
        }

        // the message as printed, its passwords masked
        private static string Masked(JObject message)
        {
            JObject copy = (JObject)message.DeepClone();
            foreach (string field in new[] { "password", "currPassword", "newPassword" })
            {
                if (copy[field] != null)
                {
                    copy[field] = "***";
                }
            }
            return copy.ToString(Newtonsoft.Json.Formatting.None);
        }

        // a message to another logged in player, as the real server relays it; nothing when the player is offline
        private static void SendTo(long playerId, JObject message)
        {
            Connection connection;
            if (connections.TryGetValue(playerId, out connection))
            {
                JObject copy = (JObject)message.DeepClone();
                copy["playerId"] = playerId;
                connection.Send(copy);
            }
        }

        private static List<JObject> One(JObject message)
        {
            return new List<JObject> { message };
        }

        // BasePlayer fields of a player (0 is the computer) as the message's type
        private static JObject PlayerMessage(long playerId, int messageId, JObject request)
        {
            JObject player = FindPlayerById(playerId);
            JObject message = NewMessage(messageId, request);
            message["playerId"] = playerId;
            message["name"] = player != null ? player["name"] : "Computer";
            message["rating"] = player != null ? player["rating"] : 0;
            message["fbId"] = player?["fbId"] ?? 0;
            message["isCoach"] = player != null && (int)player["userType"] >= 2;
            message["profilePicType"] = player != null ? player["profilePicType"] : -1;
            message["institutionIdList"] = player != null ? new JArray(InstitutionIds(player)) : new JArray();
            message["packageType"] = player != null ? player["packageType"] : 0;
            return message;
        }

        #endregion
    }
}
