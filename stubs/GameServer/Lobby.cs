// Game server stand-in (not rebuilt), the lobby: settings, profiles, progress, academies, leaderboard, season end, rate us, members, support, app update: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> lobbyHandlers = new Dictionary<int, Handler>()
        {
            { 1100018, OnUserPreferences },
            { 1100069, OnStateListRequest },
            { 1100020, OnProfileInfoRequest },
            { 1100025, OnUpdateProfile },
            { 1100039, OnGetSinglePlayerProfile },
            { 1100031, OnLeaderboardRequest },
            { 1100071, OnMyRatingRequest },
            { 1100041, OnFetchUserDetailsRequest },
            { 1100045, OnCreateUserRequest },
            { 1100047, OnDeleteUserRequest },
            { 1100073, OnAppRatingUpdateRequest },
            { 1100064, OnHomeworkStatisticsRequest },
            { 1100062, OnGetMyHomeworkDetails },
            { 1100060, OnUpdateMyHomeworkData },
        };

        // pushed to the player at login, once CurrentGameInfo has ended the client's login (nothing); notes the login's institution
        private static List<JObject> LobbyAtLogin(Connection connection, JObject player, JObject login)
        {
            loginInstitutions[(long)player["playerId"]] = (int?)login["currentInstitution"]?["institutionId"] ?? 0;
            return new List<JObject>();
        }

        // AppUpgrade for a login from an app older than data.json's latest version (forced below its minimum), else null
        private static JObject AppUpgradeMessage(JObject login)
        {
            JObject versions = (JObject)data["appVersions"];
            Version appVersion;
            if (!Version.TryParse((string)login["appVersion"] ?? "", out appVersion) || appVersion >= Version.Parse((string)versions["latest"]))
            {
                return null;
            }
            bool forced = appVersion < Version.Parse((string)versions["minimum"]);
            JObject upgrade = NewMessage(1100017, login);
            upgrade["newVersion"] = versions["latest"];
            upgrade["header"] = "Update Available";
            upgrade["message"] = "Version " + versions["latest"] + " of Chess Era is available." + (forced ? " Please update to continue." : "");
            upgrade["buttonText"] = "Update Now";
            upgrade["forcedUpdate"] = forced;
            upgrade["appURL"] = data["appStoreUrl"];
            return upgrade;
        }

        // the admin module's HTTP posts (the support request), on the port after the game server's: printed and answered
        private static void StartAdminModule(int port)
        {
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/admin-module/");
            try
            {
                http.Start();
            }
            catch (HttpListenerException e)
            {
                Console.WriteLine("Admin module not started on port " + port + " : " + e.Message);
                return;
            }
            Console.WriteLine("Admin module listening on http://127.0.0.1:" + port + "/admin-module/");
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = http.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    Console.WriteLine("<- " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
                    string reply = "{\"success\":true}";
                    if (context.Request.Url.AbsolutePath == "/admin-module/savePuzzle")
                    {
                        lock (dataLock)
                        {
                            reply = OnSaveSystemPuzzle(JObject.Parse(body));
                        }
                    }
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes(reply);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        // the institution each player logged in to, where a coach adds and removes members
        private static readonly Dictionary<long, int> loginInstitutions = new Dictionary<long, int>();

        // the player's institutions: the first one and the others the player has joined
        private static List<int> InstitutionIds(JObject player)
        {
            return new[] { (int)player["institutionId"] }.Concat(((JArray)player["otherInstitutionIds"] ?? new JArray()).Select(i => (int)i)).ToList();
        }

        // the institution a login goes to: the one asked for (a switch of academy) if the player's, else the first
        private static int LoginInstitutionId(JObject player, JObject login)
        {
            int asked = (int?)login["loginInstitutionID"] ?? 0;
            return InstitutionIds(player).Contains(asked) ? asked : (int)player["institutionId"];
        }

        // UserPreferences: kept for the player's next login; no answer
        private static List<JObject> OnUserPreferences(Connection connection, JObject request)
        {
            FindPlayerById(connection.PlayerId)["notification"] = request["notification"];
            return new List<JObject>();
        }

        private static List<JObject> OnStateListRequest(Connection connection, JObject request)
        {
            JObject response = NewMessage(1100070, request);
            response["countryID"] = request["countryID"];
            response["stateDetailsList"] = new JArray(((JArray)data["states"]).Cast<JObject>()
                .Where(s => (string)request["countryID"] == "IN")
                .Select(s => { JObject state = NewMessage(1100068, request); state.Merge(s); return state; }));
            return One(response);
        }

        // ProfileInfoResponse: the player's profile, package, statistics per game format and ratings
        private static List<JObject> OnProfileInfoRequest(Connection connection, JObject request)
        {
            JObject player = FindPlayerById((long)request["selectedPlayerId"]);
            JObject response = NewMessage(1100021, request);
            response["selectedPlayerId"] = request["selectedPlayerId"];
            response["myProfile"] = MyProfileMessage(player, request);
            JObject package = StorePackageMessage(player, request);
            package["packagePeriod"] = "";
            package["packageExpiryTime"] = 0;
            package["packageItenaries"] = new JArray();
            response["myStorePackage"] = package;
            JArray statistics = new JArray(GameFormatStatistics(player).Select(f =>
            {
                JObject format = NewMessage(1100027, request);
                format["currentRating"] = f["currentRating"];
                format["highestRating"] = f["highestRating"];
                JObject winRatio = NewMessage(1100024, request);
                foreach (string field in new[] { "gameFormat", "ww", "wb", "lw", "lb", "dw", "db" })
                {
                    winRatio[field] = f[field];
                }
                format["winRatio"] = winRatio;
                return format;
            }));
            response["academyStatistics"] = statistics;
            response["globalStatistics"] = statistics.DeepClone();
            response["allTimeRatingList"] = new JArray(GameFormatStatistics(player).Select(f => f["highestRating"]));
            response["currentSeasonRatingList"] = new JArray(GameFormatStatistics(player).Select(f => f["currentRating"]));
            return One(response);
        }

        // UpdateProfile: refused when the e-mail or mobile is another player's or the birth date is not valid, else kept
        private static List<JObject> OnUpdateProfile(Connection connection, JObject request)
        {
            JObject update = (JObject)request["profile"];
            JObject player = FindPlayerById((long)update["playerId"]);
            JObject other = FindPlayer((string)update["email"], null);
            JObject otherMobile = FindPlayer(null, (string)update["mobile1"]);
            DateTime dob;
            int status = 0;
            if (other != null && other != player)
            {
                status = 1;
            }
            else if (otherMobile != null && otherMobile != player)
            {
                status = 2;
            }
            else if (!string.IsNullOrEmpty((string)update["dob"]) && (!DateTime.TryParse(((string)update["dob"]).Split(' ')[0], out dob) || dob > DateTime.Now))
            {
                status = 3;
            }
            else
            {
                SaveProfile(player, update);
            }
            JObject response = NewMessage(1100026, request);
            response["status"] = status;
            response["fideRating"] = ProfileOf(player)?["fideRating"] ?? 0;
            return One(response);
        }

        private static void SaveProfile(JObject player, JObject update)
        {
            player["name"] = update["name"];
            player["email"] = update["email"];
            player["mobile"] = update["mobile1"];
            player["profilePicType"] = update["profileImageType"];
            JObject profile = ProfileOf(player);
            if (profile == null)
            {
                profile = new JObject { ["playerId"] = player["playerId"] };
                ((JArray)data["profiles"]).Add(profile);
            }
            foreach (string field in new[] { "dob", "gender", "fatherName", "motherName", "mobile2", "country", "countryID", "state", "stateID", "language", "city", "description", "contactMe", "fideID" })
            {
                profile[field] = update[field];
            }
        }

        // FetchUserResponse: the user of that e-mail or mobile, none if unknown
        private static List<JObject> OnFetchUserDetailsRequest(Connection connection, JObject request)
        {
            JObject player = FindPlayer((string)request["email"], (string)request["mobile"]);
            JObject response = NewMessage(1100042, request);
            response["playerProfile"] = player != null ? SinglePlayerProfileMessage(player, NewMessage(1100040, request), request) : null;
            return One(response);
        }

        // CreateUserRequest: the coach's institution gets the user (registered anew with a temporary password if
        // unknown) in its members and its default group, whose members are sent the changed group
        private static List<JObject> OnCreateUserRequest(Connection connection, JObject request)
        {
            JObject profile = (JObject)request["playerProfile"]["profile"];
            int institutionId = loginInstitutions[connection.PlayerId];
            JObject player = FindPlayer((string)profile["email"], (string)profile["mobile1"]);
            if (player == null)
            {
                string password = Guid.NewGuid().ToString("N").Substring(0, 8);
                player = AddPlayer((string)profile["email"], (string)profile["mobile1"], password, (string)profile["name"], 0);
                player["isTemporaryPassword"] = true;
                player["institutionId"] = institutionId;
                foreach (JObject added in ((JArray)data["chatGroups"]).Cast<JObject>())
                {
                    ((JArray)added["members"]).FirstOrDefault(m => (long)m == (long)player["playerId"])?.Remove();
                }
                Console.WriteLine("Temporary password of " + player["email"] + player["mobile"] + " : " + password);
            }
            else if (!InstitutionIds(player).Contains(institutionId))
            {
                player["otherInstitutionIds"] = new JArray(((JArray)player["otherInstitutionIds"] ?? new JArray()).Append(institutionId));
            }
            player["userType"] = request["playerProfile"]["userType"];
            SaveProfile(player, profile);
            JObject group = DefaultGroup(institutionId);
            if (!((JArray)group["members"]).Any(m => (long)m == (long)player["playerId"]))
            {
                ((JArray)group["members"]).Add(player["playerId"]);
            }
            SendGroupToMembers(group, request);

            JObject response = NewMessage(1100046, request);
            response["playerProfile"] = SinglePlayerProfileMessage(player, NewMessage(1100040, request), request);
            return One(response);
        }

        // DeleteUserRequest: the user leaves the coach's institution and its groups, whose members are sent the changed groups
        private static List<JObject> OnDeleteUserRequest(Connection connection, JObject request)
        {
            int institutionId = loginInstitutions[connection.PlayerId];
            JObject player = FindPlayerById((long)request["userId"]);
            bool success = player != null && InstitutionIds(player).Contains(institutionId) && (long)player["playerId"] != connection.PlayerId;
            if (success)
            {
                List<int> others = InstitutionIds(player).Where(i => i != institutionId).ToList();
                player["institutionId"] = others.DefaultIfEmpty(0).First();
                player["otherInstitutionIds"] = new JArray(others.Skip(1));
                foreach (JObject group in ((JArray)data["chatGroups"]).Cast<JObject>().Where(g => (int)g["institutionId"] == institutionId).ToList())
                {
                    JToken member = ((JArray)group["members"]).FirstOrDefault(m => (long)m == (long)player["playerId"]);
                    if (member != null)
                    {
                        member.Remove();
                        SendGroupToMembers(group, request);
                        SendTo((long)player["playerId"], ChatGroupMessage(group, request));
                    }
                }
            }
            JObject response = NewMessage(1100048, request);
            response["userId"] = request["userId"];
            response["success"] = success;
            return One(response);
        }

        private static JObject DefaultGroup(int institutionId)
        {
            int groupId = (int)((JArray)data["institutions"]).Cast<JObject>().First(i => (int)i["institutionId"] == institutionId)["defaultGroupId"];
            return ((JArray)data["chatGroups"]).Cast<JObject>().First(g => (int)g["groupId"] == groupId);
        }

        private static void SendGroupToMembers(JObject group, JObject request)
        {
            foreach (JToken member in (JArray)group["members"])
            {
                SendTo((long)member, ChatGroupMessage(group, request));
            }
        }

        private static List<JObject> OnGetSinglePlayerProfile(Connection connection, JObject request)
        {
            return One(SinglePlayerProfileMessage(FindPlayerById((long)request["selectedPlayerId"]), NewMessage(1100040, request), request));
        }

        // SinglePlayerProfile (as the message or inside another): the player's type, profile, package and institutions
        private static JObject SinglePlayerProfileMessage(JObject player, JObject message, JObject request)
        {
            message["userType"] = player["userType"];
            message["profile"] = MyProfileMessage(player, request);
            message["storePackage"] = StorePackageMessage(player, request);
            message["institutions"] = new JArray(InstitutionIds(player));
            return message;
        }

        // StorePackage: the player's package
        private static JObject StorePackageMessage(JObject player, JObject request)
        {
            JObject package = NewMessage(1100022, request);
            package["packageId"] = player["packageType"];
            package["packageName"] = (int)player["packageType"] > 0 ? "Premium" : "Free";
            return package;
        }

        // LeaderboardResponse: the institution's players with their ratings per game format (the client ranks a group's)
        private static List<JObject> OnLeaderboardRequest(Connection connection, JObject request)
        {
            int institutionId = (int)request["institutionId"];
            JObject response = NewMessage(1100032, request);
            response["selectedPlayerId"] = request["selectedPlayerId"];
            response["institutionId"] = institutionId;
            response["playerList"] = new JArray(((JArray)data["players"]).Cast<JObject>()
                .Where(p => InstitutionIds(p).Contains(institutionId)).Select(p => LobbyPlayerMessage(p, request)));
            response["previousSeasonId"] = (long)data["season"]["seasonId"] - 1;
            return One(response);
        }

        private static JObject LobbyPlayerMessage(JObject player, JObject request)
        {
            JObject message = PlayerMessage((long)player["playerId"], 1100030, request);
            message["institutionIdList"] = new JArray(InstitutionIds(player));
            message["allTimeRatingList"] = new JArray(GameFormatStatistics(player).Select(f => f["highestRating"]));
            message["currentSeasonRatingList"] = new JArray(GameFormatStatistics(player).Select(f => f["currentRating"]));
            return message;
        }

        // the players of a past season with the ratings they ended it with (the client ranks them)
        private static JArray SeasonRanking(long seasonId, JObject request)
        {
            JObject season = ((JArray)data["pastSeasons"]).Cast<JObject>().FirstOrDefault(s => (long)s["seasonId"] == seasonId);
            return new JArray(((JArray)season?["ratings"] ?? new JArray()).Cast<JObject>().Select(r =>
            {
                JObject player = LobbyPlayerMessage(FindPlayerById((long)r["playerId"]), request);
                player["currentSeasonRatingList"] = r["ratingList"];
                return player;
            }));
        }

        // MyRatingResponse: the rating the player gave the app (0: none yet) and where to rate it
        private static List<JObject> OnMyRatingRequest(Connection connection, JObject request)
        {
            JObject response = NewMessage(1100072, request);
            response["myRating"] = FindPlayerById(connection.PlayerId)["appRating"] ?? 0;
            response["urlToRate"] = data["appStoreUrl"];
            return One(response);
        }

        // AppRatingUpdateRequest: kept (its answer, 1100074, is not one the client reads)
        private static List<JObject> OnAppRatingUpdateRequest(Connection connection, JObject request)
        {
            FindPlayerById(connection.PlayerId)["appRating"] = request["myRating"];
            return new List<JObject>();
        }

        private static JObject ProfileOf(JObject player)
        {
            return ((JArray)data["profiles"]).Cast<JObject>().FirstOrDefault(p => (long)p["playerId"] == (long)player["playerId"]);
        }

        // a profile is filled when its birth date, gender, state and city are
        private static bool IsProfileDataFilled(JObject player)
        {
            JObject profile = ProfileOf(player);
            return profile != null && new[] { "dob", "gender", "state", "city" }.All(f => !string.IsNullOrEmpty((string)profile[f]));
        }

        // the player's games per game format of ABFeatures' list; none played for a player without a record
        private static List<JObject> GameFormatStatistics(JObject player)
        {
            JArray recorded = (JArray)ProfileOf(player)?["statistics"] ?? new JArray();
            return Enumerable.Range(1, ((JArray)data["abFeatures"]["gameFormatList"]).Count).Select(format =>
                recorded.Cast<JObject>().FirstOrDefault(f => (int)f["gameFormat"] == format) ?? new JObject
                {
                    ["gameFormat"] = format, ["currentRating"] = player["rating"], ["highestRating"] = player["rating"],
                    ["ww"] = 0, ["wb"] = 0, ["lw"] = 0, ["lb"] = 0, ["dw"] = 0, ["db"] = 0,
                }).ToList();
        }

        private static JObject MyProfileMessage(JObject player, JObject request)
        {
            JObject profile = ProfileOf(player) ?? new JObject();
            JObject message = NewMessage(1100019, request);
            message["playerId"] = player["playerId"];
            message["email"] = player["email"];
            message["mobile1"] = player["mobile"];
            message["mobile2"] = profile["mobile2"] ?? "";
            message["dob"] = profile["dob"] ?? "";
            message["language"] = profile["language"] ?? "";
            message["fideRating"] = profile["fideRating"] ?? 0;
            message["fideID"] = profile["fideID"] ?? 0;
            message["name"] = player["name"];
            message["gender"] = profile["gender"] ?? "";
            message["fatherName"] = profile["fatherName"] ?? "";
            message["motherName"] = profile["motherName"] ?? "";
            message["country"] = profile["country"] ?? "IN";
            message["countryID"] = profile["countryID"] ?? "";
            message["state"] = profile["state"] ?? "";
            message["stateID"] = profile["stateID"] ?? "";
            message["city"] = profile["city"] ?? "";
            message["description"] = profile["description"] ?? "";
            message["contactMe"] = profile["contactMe"] ?? false;
            message["profileImageType"] = player["profilePicType"];
            message["fbID"] = player["fbId"] ?? 0;
            message["institutionIdList"] = new JArray(InstitutionIds(player));
            List<JObject> statistics = GameFormatStatistics(player);
            message["rapidRating"] = statistics.Count > 2 ? statistics[2]["currentRating"] : player["rating"];
            message["blitzRating"] = statistics.Count > 1 ? statistics[1]["currentRating"] : player["rating"];
            return message;
        }

        // HomeworkStatisticsResponse: the player's homework from dayEnd days ago to dayStart, in at most seven ranges of
        // days: time and count summed, the rating as it stood at the range's end
        private static List<JObject> OnHomeworkStatisticsRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["selectedPlayerId"];
            int dayStart = (int)request["dayStart"], dayEnd = (int)request["dayEnd"];
            int step = Math.Max(1, (dayEnd - dayStart + 6) / 7);
            JArray ranges = new JArray();
            for (int startDiff = dayEnd - 1; startDiff >= dayStart; startDiff -= step)
            {
                int endDiff = Math.Max(dayStart, startDiff - step + 1);
                List<JObject> items = HomeworkOf(playerId).Where(h => DaysAgo(h) <= startDiff && DaysAgo(h) >= endDiff)
                    .SelectMany(h => ((JArray)h["offlineItemList"]).Concat((JArray)h["appItemList"])).Cast<JObject>().ToList();
                JObject range = NewMessage(1100058, request);
                range["startDate"] = DateText(startDiff);
                range["endDate"] = DateText(endDiff);
                range["startDateDiff"] = startDiff;
                range["endDateDiff"] = endDiff;
                range["dataList"] = new JArray(HomeworkTypes().Select(type =>
                {
                    JObject item = NewMessage(1100057, request);
                    item["type"] = type;
                    item["remarks"] = "";
                    item["timeSpent"] = items.Where(i => (int)i["type"] == type).Sum(i => (long)i["timeSpent"]);
                    item["count"] = items.Where(i => (int)i["type"] == type).Sum(i => (int)i["count"]);
                    item["rating"] = HomeworkOf(playerId).Where(h => DaysAgo(h) >= endDiff).OrderBy(h => DaysAgo(h))
                        .SelectMany(h => ((JArray)h["offlineItemList"]).Concat((JArray)h["appItemList"])).Cast<JObject>()
                        .Where(i => (int)i["type"] == type && (int)i["rating"] > 0).Select(i => (int)i["rating"]).FirstOrDefault();
                    return item;
                }));
                ranges.Add(range);
            }
            JObject response = NewMessage(1100065, request);
            response["dataList"] = ranges;
            response["daysDiffType"] = dayEnd - dayStart;
            return One(response);
        }

        // MyHomeworkDetailsResponse: the player's homework of the day, every enabled item (none done: zeros)
        private static List<JObject> OnGetMyHomeworkDetails(Connection connection, JObject request)
        {
            int daysAgo = (DateTime.Today - DateTime.Parse(((string)request["date"]).Split(' ')[0])).Days;
            JObject day = HomeworkOf(connection.PlayerId).FirstOrDefault(h => DaysAgo(h) == daysAgo);
            JObject response = NewMessage(1100063, request);
            response["date"] = DateText(daysAgo);
            response["dateDiff"] = daysAgo;
            foreach (string list in new[] { "offlineItemList", "appItemList" })
            {
                response[list] = new JArray(HomeworkTypes().Select(type =>
                {
                    JObject item = NewMessage(1100057, request);
                    item["type"] = type;
                    item["remarks"] = "";
                    item["timeSpent"] = 0;
                    item["count"] = 0;
                    item["rating"] = 0;
                    item.Merge(((JArray)day?[list])?.Cast<JObject>().FirstOrDefault(i => (int)i["type"] == type));
                    return item;
                }));
            }
            return One(response);
        }

        // UpdateMyHomeworkData: the day's homework kept, unless the day is older than hwDaysToAdd or to come
        private static List<JObject> OnUpdateMyHomeworkData(Connection connection, JObject request)
        {
            int daysAgo = (DateTime.Today - DateTime.Parse(((string)request["date"]).Split(' ')[0])).Days;
            bool allowed = daysAgo >= 0 && daysAgo < (int)data["abFeatures"]["hwDaysToAdd"];
            if (allowed)
            {
                JArray homework = (JArray)data["homework"];
                JObject day = HomeworkOf(connection.PlayerId).FirstOrDefault(h => DaysAgo(h) == daysAgo);
                if (day != null)
                {
                    homework.Remove(day);
                }
                homework.Add(new JObject
                {
                    ["playerId"] = connection.PlayerId, ["date"] = DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd"),
                    ["offlineItemList"] = request["offlineItemList"], ["appItemList"] = request["appItemList"],
                });
            }
            JObject response = NewMessage(1100061, request);
            response["status"] = allowed ? 0 : 1;
            response["date"] = request["date"];
            return One(response);
        }

        private static IEnumerable<JObject> HomeworkOf(long playerId)
        {
            return ((JArray)data["homework"]).Cast<JObject>().Where(h => (long)h["playerId"] == playerId).ToList();
        }

        private static int DaysAgo(JObject homework)
        {
            return homework["date"] != null ? (DateTime.Today - DateTime.Parse((string)homework["date"])).Days : (int)homework["daysAgo"];
        }

        private static string DateText(int daysAgo)
        {
            return DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd") + " 00:00:00.0";
        }

        private static IEnumerable<int> HomeworkTypes()
        {
            return ((JArray)data["abFeatures"]["homeworkItemList"]).Where(i => (bool)i["isEnabled"]).Select(i => (int)i["type"]);
        }
    }
}
