// Game server stand-in (not rebuilt), tournaments: the list, lobby, pairings, time slots, round games, leaderboard, results: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> tournamentHandlers = new Dictionary<int, Handler>()
        {
            { 1600001, OnTournamentListRequest },
            { 1600005, OnTournamentLobbyRequest },
            { 1600009, OnPairingListRequest },
            { 1600017, OnAvailableTimeSlotRequest },
            { 1600019, OnTimeSlotChangeRequest },
            { 1600020, OnTimeSlotChangeResponse },
            { 1600028, OnAllMyRoundsRequest },
            { 1600030, OnGetTournamentItem },
            { 1500016, OnAllMyTmtGamesRequest },
            { 1500018, OnAllTmtRoundGamesRequest },
        };

        private static List<JObject> OnTournamentListRequest(Connection connection, JObject request)
        {
            JObject response = NewMessage(1600002, request);
            response["itemList"] = new JArray(Tournaments().Select(t => TournamentItem(t, request)));
            return One(response);
        }

        // the lobby of a running or upcoming tournament, then its leaderboard, prizes and current pairings as the real
        // server pushes them; a completed tournament's lobby is its result
        private static List<JObject> OnTournamentLobbyRequest(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tID"]);
            if (tournament == null)
            {
                return new List<JObject>();
            }
            if ((bool)tournament["isCompleted"])
            {
                JObject result = NewMessage(1600021, request);
                result["tID"] = tournament["tID"];
                result["tournamentInfo"] = TournamentItem(tournament, request);
                result["prizeCategoryList"] = PrizeCategories(tournament, request, true);
                return One(result);
            }

            JObject lobby = NewMessage(1600006, request);
            lobby["tournamentItem"] = TournamentItem(tournament, request);

            JObject leaderboard = NewMessage(1600013, request);
            leaderboard["currentRound"] = tournament["currentRound"];
            leaderboard["categoryList"] = new JArray(((JArray)tournament["categoryList"]).Select(c =>
            {
                JObject category = NewMessage(1600023, request);
                category["categoryID"] = c["categoryID"];
                category["playerList"] = new JArray(Standings(tournament, (int)c["categoryID"], request));
                return category;
            }));

            JObject prizes = NewMessage(1600014, request);
            prizes["prizeCategoryList"] = PrizeCategories(tournament, request, false);

            return new List<JObject> { lobby, leaderboard, prizes, PairingList(tournament, (int)tournament["currentRound"], request) };
        }

        private static List<JObject> OnPairingListRequest(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tournamentId"]);
            return tournament == null ? new List<JObject>() : One(PairingList(tournament, (int)request["roundNumber"], request));
        }

        // the earliest free slot (hhmm) the player's game of the current round can be moved to: the change must be asked
        // timeSlotChangeBefore minutes ahead, and a slot less than a game's length (as the client reckons it) from another
        // table's game of the category, or from the slots it asked for, is taken; with none free, the time after the last slot
        private static List<JObject> OnAvailableTimeSlotRequest(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tID"]);
            if (tournament == null)
            {
                return new List<JObject>();
            }
            int start = (int)tournament["startTime"];
            int end = (int)tournament["endTime"];
            int slotDifference = (int)tournament["slotDifference"];
            double minutes = (DateTime.Now.AddMinutes((int)tournament["timeSlotChangeBefore"]) - RoundStart(tournament)).TotalMinutes;
            int slot = minutes <= 0 ? 0 : (int)Math.Ceiling(minutes / slotDifference) * slotDifference;
            int lastSlot = (end / 100 * 60 + end % 100) - (start / 100 * 60 + start % 100) + (end > start ? 0 : 24 * 60);
            JObject template = (JObject)tournament["template"];
            long gameLength = (long)template["duration"] / 60000 * ((long)template["incrementTime"] > 0 ? 4 : 2);
            List<JObject> pairings = RoundPairings(tournament, (int)tournament["currentRound"]).ToList();
            JObject mine = pairings.FirstOrDefault(p => Players(p).Contains(connection.PlayerId));
            List<int> taken = pairings.Where(p => mine != null && p != mine && (int)p["categoryID"] == (int)mine["categoryID"] && (int)p["gameStatus"] == 0)
                .SelectMany(p => new[] { (int)p["selectedTimeSlot"] }.Concat(((JArray)p["requestedTimeSlotList"] ?? new JArray()).Select(s => (int)s))).ToList();
            while (slot <= lastSlot && ((mine != null && slot == (int)mine["selectedTimeSlot"]) || taken.Any(t => Math.Abs(slot - t) < gameLength)))
            {
                slot += slotDifference;
            }
            int startMinutes = start / 100 * 60 + start % 100 + slot;
            JObject response = NewMessage(1600018, request);
            response["startTime"] = startMinutes / 60 * 100 + startMinutes % 60;
            return One(response);
        }

        // kept on the pairing and sent on to the opponent
        private static List<JObject> OnTimeSlotChangeRequest(Connection connection, JObject request)
        {
            JObject pairing = FindPairing(request);
            if (pairing != null && Players(pairing).Contains(connection.PlayerId))
            {
                pairing["requestedTimeSlotList"] = request["requestedSlotList"];
                pairing["requestedPlayerID"] = connection.PlayerId;
                foreach (long opponent in Opponents(pairing, connection.PlayerId))
                {
                    SendTo(opponent, request);
                }
            }
            return new List<JObject>();
        }

        // the opponent's answer: an accepted slot becomes the game's; the asker is told
        private static List<JObject> OnTimeSlotChangeResponse(Connection connection, JObject request)
        {
            JObject pairing = FindPairing(request);
            if (pairing != null && pairing["requestedPlayerID"] != null)
            {
                if ((bool)request["accept"])
                {
                    pairing["selectedTimeSlot"] = request["selectedSlot"];
                }
                long asker = (long)pairing["requestedPlayerID"];
                pairing.Remove("requestedTimeSlotList");
                pairing.Remove("requestedPlayerID");
                SendTo(asker, request);
            }
            return new List<JObject>();
        }

        private static List<JObject> OnAllMyRoundsRequest(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tID"]);
            long selectedId = (long)request["selectedPlayerID"];
            JObject entry = tournament == null ? null : ((JArray)tournament["players"]).Cast<JObject>().FirstOrDefault(p => (long)p["playerId"] == selectedId);
            if (entry == null)
            {
                return new List<JObject>();
            }
            // the player's profile, where data.json has one
            JObject player = ((JArray)data["profiles"] ?? new JArray()).Cast<JObject>().FirstOrDefault(p => (long)p["playerId"] == selectedId) ?? new JObject();
            JObject response = NewMessage(1600029, request);
            response["dob"] = player["dob"] ?? "";
            response["city"] = player["city"] ?? "";
            response["state"] = player["state"] ?? "";
            response["country"] = player["country"] ?? "";
            response["description"] = response["city"] + "," + response["state"] + "," + response["country"];
            response["selectedPlayer"] = Standings(tournament, (int)entry["categoryID"], request).First(p => (long)p["playerId"] == selectedId);
            response["gameList"] = new JArray(((JArray)tournament["rounds"]).SelectMany(r => ((JArray)r["pairings"]).Cast<JObject>()
                .Where(p => Players(p).Contains(selectedId))
                .Select(p =>
                {
                    JObject roundPairing = NewMessage(1600027, request);
                    roundPairing["round"] = r["round"];
                    roundPairing["pairingItem"] = PairingItem(tournament, (int)r["round"], p, request);
                    return roundPairing;
                })));
            return One(response);
        }

        private static List<JObject> OnGetTournamentItem(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tID"]);
            return tournament == null ? new List<JObject>() : One(TournamentItem(tournament, request));
        }

        // the finished games of the player the request names
        private static List<JObject> OnAllMyTmtGamesRequest(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tID"]);
            long playerId = (long)request["playerId"];
            JObject response = NewMessage(1500017, request);
            response["tID"] = request["tID"];
            response["myGamesList"] = new JArray(tournament == null ? new JObject[0] : ((JArray)tournament["rounds"]).SelectMany(r => ((JArray)r["pairings"]).Cast<JObject>()
                .Where(p => Players(p).Contains(playerId) && IsFinishedGame(p))
                .Select(p => CompletedGame(tournament, (int)r["round"], p, request))).ToArray());
            return One(response);
        }

        private static List<JObject> OnAllTmtRoundGamesRequest(Connection connection, JObject request)
        {
            JObject tournament = FindTournament((long)request["tID"]);
            int round = (int)request["round"];
            JObject response = NewMessage(1500019, request);
            response["tID"] = request["tID"];
            response["round"] = round;
            response["gamesList"] = new JArray(RoundPairings(tournament, round).Where(IsFinishedGame)
                .Select(p => CompletedGame(tournament, round, p, request)));
            return One(response);
        }

        #region Round games

        // a round game under way has its live board (team A white), with the tournament's info for the game table;
        // the players join it from the pairing
        private static void RoundBoard(JObject tournament, int round, JObject pairing, JObject request)
        {
            long boardId = (long)pairing["boardId"];
            if (boards.ContainsKey(boardId))
            {
                return;
            }
            JObject template = (JObject)tournament["template"];
            JObject gameInfo = NewMessage(1400024, request);
            gameInfo["tID"] = tournament["tID"];
            gameInfo["name"] = tournament["name"];
            gameInfo["roundNo"] = round;
            gameInfo["tableNo"] = pairing["tableNumber"];
            gameInfo["categoryName"] = ((JArray)tournament["categoryList"]).First(c => (int)c["categoryID"] == (int)pairing["categoryID"])["categoryName"];
            gameInfo["totalRounds"] = tournament["totalRounds"];
            gameInfo["startDate"] = Day((int)tournament["startDay"]).ToString("yyyy-MM-dd HH:mm:ss");
            gameInfo["videoEnabled"] = false;
            boards[boardId] = new Board
            {
                BoardId = boardId,
                WhiteTeamId = boardId * 10 + 1,
                BlackTeamId = boardId * 10 + 2,
                GameType = (int)template["gameType"],
                Template = template,
                White = ((JArray)pairing["teamA"]).Select(p => (long)p).ToList(),
                Black = ((JArray)pairing["teamB"]).Select(p => (long)p).ToList(),
                WhiteTime = (long)template["duration"],
                BlackTime = (long)template["duration"],
                Increment = (long)template["incrementTime"],
                TournamentGameInfo = gameInfo,
            };
        }

        // the end of a round game: its result on the pairing, sent to the tournament's players (TournamentResultUpdate)
        private static void TournamentGameEnded(Board board, JObject end, JObject request)
        {
            JObject tournament = FindTournament((long)board.TournamentGameInfo["tID"]);
            int round = (int)board.TournamentGameInfo["roundNo"];
            JObject pairing = RoundPairings(tournament, round).FirstOrDefault(p => (long)p["boardId"] == board.BoardId);
            if (pairing == null)
            {
                return;
            }
            pairing["gameStatus"] = (int)end["winState"] == 2 ? 4 : (long)end["winnerId"] == board.WhiteTeamId ? 2 : 3;
            pairing["winType"] = (int)pairing["gameStatus"] == 4 ? 3 : (int)pairing["gameStatus"] == 2 ? 1 : 2;
            pairing["endType"] = end["winType"];
            pairing["moveList"] = string.Join(" ", board.Moves);
            JObject update = NewMessage(1600031, request);
            update["tID"] = tournament["tID"];
            JObject roundPairing = NewMessage(1600027, request);
            roundPairing["round"] = round;
            roundPairing["pairingItem"] = PairingItem(tournament, round, pairing, request);
            update["pairing"] = roundPairing;
            foreach (JObject player in ((JArray)tournament["players"]).Cast<JObject>())
            {
                SendTo((long)player["playerId"], update);
            }
        }

        #endregion

        #region Tournament data

        private static IEnumerable<JObject> Tournaments()
        {
            return ((JArray)data["tournaments"]).Cast<JObject>();
        }

        private static JObject FindTournament(long tID)
        {
            return Tournaments().FirstOrDefault(t => (long)t["tID"] == tID);
        }

        private static IEnumerable<JObject> RoundPairings(JObject tournament, int round)
        {
            JObject found = tournament == null ? null : ((JArray)tournament["rounds"]).Cast<JObject>().FirstOrDefault(r => (int)r["round"] == round);
            return found == null ? new JObject[0] : ((JArray)found["pairings"]).Cast<JObject>();
        }

        private static JObject FindPairing(JObject request)
        {
            return RoundPairings(FindTournament((long)request["tID"]), (int)request["currentRound"])
                .FirstOrDefault(p => (int)p["tableNumber"] == (int)request["tableNumber"] && (int)p["categoryID"] == (int)request["categoryID"]);
        }

        private static IEnumerable<long> Players(JObject pairing)
        {
            return ((JArray)pairing["teamA"]).Concat((JArray)pairing["teamB"]).Select(p => (long)p);
        }

        private static IEnumerable<long> Opponents(JObject pairing, long playerId)
        {
            JArray mine = ((JArray)pairing["teamA"]).Any(p => (long)p == playerId) ? (JArray)pairing["teamA"] : (JArray)pairing["teamB"];
            return Players(pairing).Where(p => !mine.Any(m => (long)m == p));
        }

        private static bool IsFinishedGame(JObject pairing)
        {
            return (int)pairing["gameStatus"] >= 2 && (long)pairing["boardId"] > 0;
        }

        private static DateTime Day(int offset)
        {
            return DateTime.Today.AddDays(offset);
        }

        // the current round is played on the tournament's round day, from its start time
        private static DateTime RoundStart(JObject tournament)
        {
            int start = (int)tournament["startTime"];
            return Day((int)tournament["roundDay"]).AddHours(start / 100).AddMinutes(start % 100);
        }

        private static JObject TournamentItem(JObject tournament, JObject request)
        {
            long playerId = (long)request["playerId"];
            bool joined = ((JArray)tournament["players"]).Any(p => (long)p["playerId"] == playerId);
            // 0 once the tournament runs
            long startsIn = (long)Math.Max(0, (RoundStart(tournament) - DateTime.Now).TotalMilliseconds);
            if (Day((int)tournament["startDay"]) < DateTime.Now)
            {
                startsIn = 0;
            }
            JObject item = NewMessage(1600004, request);
            foreach (string field in new[] { "tID", "name", "maxReg", "totalRounds", "currentRound", "totalCashPrize", "canRegister", "isCompleted",
                "registerLink", "registerLinkName", "numOfSelTimeSlot", "timeSlotChangeBefore", "timeSlotChangeAcceptBefore", "startTime", "endTime",
                "slotDifference", "isPrivate" })
            {
                item[field] = tournament[field];
            }
            int start = (int)tournament["startTime"], end = (int)tournament["endTime"];
            item["startDate"] = Day((int)tournament["startDay"]).AddHours(start / 100).AddMinutes(start % 100).ToString("yyyy-MM-dd HH:mm:ss");
            item["endDate"] = Day((int)tournament["endDay"]).AddHours(end / 100).AddMinutes(end % 100).ToString("yyyy-MM-dd HH:mm:ss");
            item["resultDate"] = item["endDate"];
            item["startsIn"] = startsIn;
            item["regCount"] = ((JArray)tournament["players"]).Count;
            item["joined"] = joined;
            item["canRegister"] = (bool)tournament["canRegister"] && !joined;
            JObject template = NewMessage(1600003, request);
            template.Merge(tournament["template"]);
            item["template"] = template;
            item["categoryList"] = new JArray(((JArray)tournament["categoryList"]).Select(c =>
            {
                JObject category = NewMessage(1600022, request);
                category.Merge(c);
                return category;
            }));
            JObject organiser = NewMessage(1600032, request);
            organiser.Merge(tournament["organiser"]);
            item["organiser"] = organiser;
            item["sponsorers"] = new JArray();
            item["showWishingVideo"] = tournament["showWishingVideo"] ?? false;
            item["isStanyBDay"] = tournament["isStanyBDay"] ?? false;
            item["videoEnabled"] = false;
            return item;
        }

        // TournamentPlayer: the player with the points of the finished games and byes
        private static JObject TournamentPlayer(JObject tournament, long playerId, JObject request)
        {
            JObject entry = ((JArray)tournament["players"]).Cast<JObject>().First(p => (long)p["playerId"] == playerId);
            JObject message = PlayerMessage(playerId, 1600007, request);
            message["fideRating"] = entry["fideRating"];
            message["points"] = ((JArray)tournament["rounds"]).SelectMany(r => ((JArray)r["pairings"]).Cast<JObject>())
                .Where(p => Players(p).Contains(playerId)).Sum(p => Points(p, playerId));
            return message;
        }

        private static double Points(JObject pairing, long playerId)
        {
            bool teamA = ((JArray)pairing["teamA"]).Any(p => (long)p == playerId);
            switch ((int)pairing["gameStatus"])
            {
                case 2: return teamA ? 1 : 0;
                case 3: return teamA ? 0 : 1;
                case 4: return 0.5;
                default: return 0;
            }
        }

        // the category's players by points, then by rating, with their standings
        private static List<JObject> Standings(JObject tournament, int categoryID, JObject request)
        {
            List<JObject> players = ((JArray)tournament["players"]).Cast<JObject>().Where(p => (int)p["categoryID"] == categoryID)
                .Select(p => TournamentPlayer(tournament, (long)p["playerId"], request)).ToList();
            List<JObject> byRating = players.OrderByDescending(p => (int)p["rating"]).ToList();
            List<JObject> standings = players.OrderByDescending(p => (double)p["points"]).ThenByDescending(p => (int)p["rating"]).ToList();
            for (int i = 0; i < standings.Count; i++)
            {
                standings[i]["initialStanding"] = byRating.IndexOf(standings[i]) + 1;
                standings[i]["currentStanding"] = i + 1;
                standings[i]["progress"] = (int)standings[i]["initialStanding"] - (i + 1);
            }
            return standings;
        }

        private static JObject PairingList(JObject tournament, int round, JObject request)
        {
            JObject response = NewMessage(1600010, request);
            response["currentRound"] = round;
            response["tournamentId"] = tournament["tID"];
            response["categoryList"] = new JArray(((JArray)tournament["categoryList"]).Select(c =>
            {
                JObject category = NewMessage(1600024, request);
                category["categoryID"] = c["categoryID"];
                category["pairingList"] = new JArray(RoundPairings(tournament, round).Where(p => (int)p["categoryID"] == (int)c["categoryID"])
                    .Select(p => PairingItem(tournament, round, p, request)));
                return category;
            }));
            return response;
        }

        private static JObject PairingItem(JObject tournament, int round, JObject pairing, JObject request)
        {
            JObject item = NewMessage(1600011, request);
            item["boardId"] = pairing["boardId"];
            List<JObject> standings = Standings(tournament, (int)pairing["categoryID"], request);
            item["teamAPlayers"] = new JArray(((JArray)pairing["teamA"]).Select(p => standings.First(s => (long)s["playerId"] == (long)p)));
            item["teamBPlayers"] = new JArray(((JArray)pairing["teamB"]).Select(p => standings.First(s => (long)s["playerId"] == (long)p)));
            item["tableNumber"] = pairing["tableNumber"];
            item["selectedTimeSlot"] = pairing["selectedTimeSlot"];
            item["gameStartsIn"] = round == (int)tournament["currentRound"] && (int)pairing["gameStatus"] == 0
                ? (long)Math.Max(0, (RoundStart(tournament).AddMinutes((int)pairing["selectedTimeSlot"]) - DateTime.Now).TotalMilliseconds) : 0;
            item["requestedTimeSlotList"] = pairing["requestedTimeSlotList"] ?? new JArray();
            if ((int)pairing["gameStatus"] == 1)
            {
                RoundBoard(tournament, round, pairing, request);
            }
            item["gameStatus"] = pairing["gameStatus"];
            item["winType"] = pairing["winType"];
            item["categoryID"] = pairing["categoryID"];
            return item;
        }

        // the tournament's prizes (positions from 1); with winners, the players at those standings
        private static JArray PrizeCategories(JObject tournament, JObject request, bool withWinners)
        {
            return new JArray(((JArray)tournament["prizes"]).Cast<JObject>().Select(c =>
            {
                List<JObject> standings = Standings(tournament, (int)c["categoryID"], request);
                JObject category = NewMessage(1600015, request);
                category["categoryID"] = c["categoryID"];
                category["prizeListName"] = c["prizeListName"];
                category["prizeList"] = new JArray(((JArray)c["prizeList"]).Cast<JObject>()
                    .Where(p => !withWinners || (int)p["position"] % 64 <= standings.Count)
                    .Select(p =>
                    {
                        JObject prize = NewMessage(1600016, request);
                        prize.Merge(p);
                        if (withWinners)
                        {
                            prize["player"] = standings[(int)p["position"] % 64 - 1];
                        }
                        return prize;
                    }));
                return category;
            }));
        }

        // a finished round game as CompletedGameInfoResponse, for the PGN export
        private static JObject CompletedGame(JObject tournament, int round, JObject pairing, JObject request)
        {
            JObject template = (JObject)tournament["template"];
            int status = (int)pairing["gameStatus"];
            long whiteTeamId = (long)pairing["boardId"] * 10 + 1;
            long blackTeamId = (long)pairing["boardId"] * 10 + 2;
            JObject game = NewMessage(1500015, request);
            game["boardId"] = pairing["boardId"];
            game["moveList"] = pairing["moveList"] ?? "";
            game["moveTimeList"] = new JArray();
            game["whiteTeamId"] = whiteTeamId;
            game["whiteTeamPlayers"] = new JArray(((JArray)pairing["teamA"]).Select(p => GameLobbyPlayer((long)p, request)));
            game["blackTeamId"] = blackTeamId;
            game["blackTeamPlayers"] = new JArray(((JArray)pairing["teamB"]).Select(p => GameLobbyPlayer((long)p, request)));
            game["gameTime"] = template["duration"];
            game["incrementTime"] = template["incrementTime"];
            game["isMoveTimeConsidered"] = template["isMoveTimeConsidered"];
            game["gameType"] = template["gameType"];
            game["gameVariation"] = template["gameVariation"];
            game["gameSubVariation"] = template["gameSubVariation"];
            game["maxPlayersInMyTeam"] = 1;
            game["isMyColorWhite"] = ((JArray)pairing["teamA"]).Any(p => (long)p == (long)request["playerId"]);
            game["winnerId"] = status == 2 ? whiteTeamId : status == 3 ? blackTeamId : 0;
            game["winState"] = status == 4 ? 2 : 1;
            game["winType"] = pairing["endType"];
            game["tID"] = tournament["tID"];
            game["tName"] = tournament["name"];
            game["tRoundNo"] = round;
            game["tTotalRounds"] = tournament["totalRounds"];
            game["tTableNo"] = pairing["tableNumber"];
            game["tCategoryName"] = ((JArray)tournament["categoryList"]).First(c => (int)c["categoryID"] == (int)pairing["categoryID"])["categoryName"];
            game["tStartDate"] = Day((int)tournament["startDay"]).ToString("yyyy-MM-dd HH:mm:ss");
            game["gameEndDate"] = Day((int)tournament["startDay"] + round - 1).ToString("yyyy-MM-dd HH:mm:ss");
            return game;
        }

        private static JObject GameLobbyPlayer(long playerId, JObject request)
        {
            JObject player = FindPlayerById(playerId);
            JObject message = NewMessage(1500009, request);
            message["playerId"] = playerId;
            message["name"] = player["name"];
            message["rating"] = player["rating"];
            message["fbId"] = player["fbId"] ?? 0;
            message["profilePicType"] = player["profilePicType"];
            message["packageType"] = player["packageType"];
            return message;
        }

        #endregion
    }
}
