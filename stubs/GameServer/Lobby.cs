// Game server stand-in (not rebuilt), the lobby: settings, profiles, progress, academies, leaderboard, season end, rate us, members, support, app update: answers computed from the requests and data.json.
using System;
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
            { 1100069, OnStateListRequest },
            { 1100020, OnProfileInfoRequest },
            { 1100025, OnUpdateProfile },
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
            JObject package = NewMessage(1100022, request);
            package["packageId"] = player["packageType"];
            package["packageName"] = (int)player["packageType"] > 0 ? "Premium" : "Free";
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
            JObject response = NewMessage(1100026, request);
            response["status"] = status;
            response["fideRating"] = ProfileOf(player)?["fideRating"] ?? 0;
            return One(response);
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
            message["institutionIdList"] = new JArray(player["institutionId"]);
            List<JObject> statistics = GameFormatStatistics(player);
            message["rapidRating"] = statistics.Count > 2 ? statistics[2]["currentRating"] : player["rating"];
            message["blitzRating"] = statistics.Count > 1 ? statistics[1]["currentRating"] : player["rating"];
            return message;
        }
    }
}
