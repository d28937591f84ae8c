// Game server stand-in (not rebuilt), puzzles: the list, posting, solving, variations, discussion and its chat: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        // a posted puzzle is open for solving this long, then it is discussed
        private const long PUZZLE_LIFETIME = 24 * 3600 * 1000L;

        private static readonly Dictionary<int, Handler> puzzleHandlers = new Dictionary<int, Handler>()
        {
            { 1300012, OnPostPuzzle },
            { 1300008, OnSolvePuzzleRequest },
            { 1300026, OnValidatePuzzleMove },
            { 1300010, OnPuzzleVariationSubmitRequest },
            { 1300016, OnDiscussPuzzleRequest },
            { 1300021, OnSendPuzzleChat },
            { 1300022, OnSendPuzzleChat },
            { 1300024, OnEndDiscussionRequest },
        };

        // the admin module's post of a system puzzle (CreatePuzzleViewHandler), kept while the stand-in runs: an empty
        // answer is a success, else the answer is the error shown
        private static string OnSaveSystemPuzzle(JObject puzzle)
        {
            if (string.IsNullOrEmpty((string)puzzle["fen"]))
            {
                return "No FEN";
            }
            if (data["systemPuzzles"] == null)
            {
                data["systemPuzzles"] = new JArray();
            }
            JArray systemPuzzles = (JArray)data["systemPuzzles"];
            puzzle["puzzleId"] = systemPuzzles.Count + 1;
            puzzle["solutions"] = JArray.Parse((string)puzzle["solutions"] ?? "[]");
            systemPuzzles.Add(puzzle);
            return "";
        }

        // pushed to the player at login: PuzzleListResponse, the puzzles of the player and those shared with him
        // (a completed one only until the player has been told of it: the client keeps it in its database)
        private static List<JObject> PuzzleAtLogin(Connection connection, JObject player, JObject login)
        {
            long playerId = (long)player["playerId"];
            JObject list = NewMessage(1300005, login);
            list["puzzleList"] = new JArray(Puzzles().Where(p => SeesPuzzle(p, playerId) && !((JArray)p["completedSentTo"]).Any(id => (long)id == playerId))
                .Select(p => PuzzleLinkMessage(p, playerId, login)));
            return One(list);
        }

        private static List<JObject> OnPostPuzzle(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject puzzle = (JObject)request["puzzle"].DeepClone();
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            puzzle["puzzleId"] = Puzzles().Select(p => (long)p["puzzleId"]).DefaultIfEmpty(0).Max() + 1;
            puzzle["ownerId"] = playerId;
            puzzle["groupIds"] = request["selectedGroupIds"] ?? new JArray();
            puzzle["playerIds"] = request["selectedPlayerIds"] ?? new JArray();
            puzzle["postedTime"] = now;
            puzzle["expiryTime"] = now + PUZZLE_LIFETIME;
            puzzle.Remove("owner");
            ((JArray)data["puzzles"]).Add(puzzle);
            puzzle = StoredPuzzle(puzzle);

            JObject response = NewMessage(1300013, request);
            response["puzzleLink"] = PuzzleLinkMessage(puzzle, playerId, request);
            foreach (long memberId in PuzzleMembers(puzzle).Where(id => id != playerId))
            {
                SendTo(memberId, PuzzleLinkMessage(puzzle, memberId, request));
            }
            return One(response);
        }

        // the player picks the puzzle: its saved variations, if any
        private static List<JObject> OnSolvePuzzleRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject puzzle = FindPuzzle((long)request["puzzleId"]);
            if (puzzle == null)
            {
                return new List<JObject>();
            }
            JObject solver = Solver(puzzle, playerId);
            if (solver["pickedTime"] == null)
            {
                solver["pickedTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
            JObject response = NewMessage(1300009, request);
            response["puzzleId"] = puzzle["puzzleId"];
            response["variations"] = solver["variations"];
            return new List<JObject> { PuzzleLinkMessage(puzzle, playerId, request), response };
        }

        // a move of the solver checked against the puzzle's stored solutions; a wrong one is kept as a wrong attempt
        private static List<JObject> OnValidatePuzzleMove(Connection connection, JObject request)
        {
            JObject puzzle = FindPuzzle((long)request["puzzleId"]);
            if (puzzle == null)
            {
                return new List<JObject>();
            }
            JObject variation = (JObject)request["puzzleVariation"];
            string[] moves = Moves(variation["moveNames"]);
            int ply = moves.Length - 1;
            // the solutions on the path played so far, and whether one goes on with the last move
            List<string[]> solutions = ((JArray)puzzle["actualSolutions"]).Select(s => Moves(s["moveNames"]))
                .Where(s => ply >= 0 && s.Length > ply && s.Take(ply).SequenceEqual(moves.Take(ply))).ToList();
            bool isValid = solutions.Any(s => s[ply] == moves[ply]);
            if (!isValid)
            {
                ((JArray)Solver(puzzle, (long)request["playerId"])["wrongAttempts"]).Add(variation.DeepClone());
            }
            JObject response = NewMessage(1300028, request);
            response["puzzleId"] = puzzle["puzzleId"];
            response["bestMove"] = solutions.Count > 0 ? solutions[0][ply] : "";
            response["isValid"] = isValid;
            return One(response);
        }

        // the solver's variations saved, or submitted: then the owner hears of the new submission
        private static List<JObject> OnPuzzleVariationSubmitRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject puzzle = FindPuzzle((long)request["puzzleId"]);
            if (puzzle == null)
            {
                return new List<JObject>();
            }
            JObject solver = Solver(puzzle, playerId);
            JArray variations = (JArray)(request["solutions"] ?? new JArray()).DeepClone();
            foreach (JObject variation in variations)
            {
                variation["isValid"] = ((JArray)puzzle["actualSolutions"]).Any(s => Moves(s["moveNames"]).SequenceEqual(Moves(variation["moveNames"])));
            }
            solver["variations"] = variations;
            int submitType = (int)request["submitType"];
            if (submitType == 2)
            {
                long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                solver["submitted"] = true;
                solver["timeTaken"] = now - (long)(solver["pickedTime"] ?? now);
                solver["myScore"] = PuzzleScore(puzzle, solver);
                JObject submission = NewMessage(1300027, request);
                submission["puzzleId"] = puzzle["puzzleId"];
                SendTo((long)puzzle["ownerId"], submission);
                JObject participants = NewMessage(1300018, request);
                participants["participants"] = new JArray(PuzzleParticipants(puzzle, request));
                foreach (long discussingId in ((JArray)puzzle["discussing"]).Select(id => (long)id).Where(id => id != playerId && id != (long)puzzle["ownerId"]))
                {
                    SendTo(discussingId, participants);
                }
            }
            JObject response = NewMessage(1300011, request);
            response["submitType"] = submitType;
            response["puzzleLink"] = PuzzleLinkMessage(puzzle, playerId, request);
            return One(response);
        }

        // the discussion: the puzzle, the submitted variations with their players, the participants, then the chat so far
        private static List<JObject> OnDiscussPuzzleRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject puzzle = FindPuzzle((long)request["puzzleId"]);
            if (puzzle == null)
            {
                return new List<JObject>();
            }
            JArray discussing = (JArray)puzzle["discussing"];
            if (!discussing.Any(id => (long)id == playerId))
            {
                discussing.Add(playerId);
            }
            JObject response = NewMessage(1300017, request);
            response["puzzleLink"] = PuzzleLinkMessage(puzzle, playerId, request);
            response["submittedVariations"] = new JArray(SubmittedSolvers(puzzle)
                .SelectMany(s => ((JArray)s.Value["variations"]).Select(v => new { player = long.Parse(s.Name), variation = (JObject)v }))
                .GroupBy(v => (string)v.variation["moveNames"])
                .Select(g =>
                {
                    JObject submitted = NewMessage(1300015, request);
                    submitted["variation"] = PuzzleVariationMessage(g.First().variation, request);
                    submitted["submittedPlayers"] = new JArray(g.Select(v => v.player).Distinct());
                    return submitted;
                }));
            response["participants"] = new JArray(PuzzleParticipants(puzzle, request));
            JObject chatList = NewMessage(1300020, request);
            chatList["chatList"] = new JArray(((JArray)puzzle["chats"]).Select(c => c.DeepClone()));
            return new List<JObject> { response, chatList };
        }

        // a chat (1300021) or a suggested variation (1300022) in the discussion, to everyone discussing the puzzle
        private static List<JObject> OnSendPuzzleChat(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject puzzle = FindPuzzle((long)request["puzzleId"]);
            if (puzzle == null)
            {
                return new List<JObject>();
            }
            JArray chats = (JArray)puzzle["chats"];
            long replyChatId = (long?)request["replyChatId"] ?? 0;
            JObject reply = chats.Cast<JObject>().FirstOrDefault(c => (long)c["chatId"] == replyChatId);
            JObject chat = NewMessage(1300019, request);
            chat["sourceID"] = puzzle["puzzleId"];
            chat["chatId"] = chats.Count + 1;
            chat["chatType"] = request["variation"] != null ? 1 : 2;
            chat["chatMessage"] = request["chatMessage"] ?? "";
            chat["replyChatId"] = reply != null ? replyChatId : 0;
            chat["replyPlayerName"] = reply != null ? reply["chatOwner"]["name"] : "";
            chat["replyText"] = reply != null ? reply["chatMessage"] : "";
            chat["chatOwner"] = PlayerPuzzleMessage(puzzle, FindPlayerById(playerId), request);
            chat["variation"] = request["variation"] != null ? PuzzleVariationMessage((JObject)request["variation"], request) : null;
            chats.Add(chat);
            foreach (long discussingId in ((JArray)puzzle["discussing"]).Select(id => (long)id).Where(id => id != playerId))
            {
                SendTo(discussingId, chat);
            }
            return One(chat);
        }

        // the owner ends the discussion: everyone discussing is told, and every member gets the completed puzzle
        private static List<JObject> OnEndDiscussionRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject puzzle = FindPuzzle((long)request["puzzleId"]);
            if (puzzle == null || (long)puzzle["ownerId"] != playerId)
            {
                return new List<JObject>();
            }
            puzzle["completedTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            JObject end = NewMessage(1300025, request);
            end["puzzleId"] = puzzle["puzzleId"];
            foreach (long discussingId in ((JArray)puzzle["discussing"]).Select(id => (long)id).Where(id => id != playerId))
            {
                SendTo(discussingId, end);
            }
            puzzle["discussing"] = new JArray();
            foreach (long memberId in PuzzleMembers(puzzle).Where(id => id != playerId && connections.ContainsKey(id)))
            {
                SendTo(memberId, PuzzleLinkMessage(puzzle, memberId, request));
                ((JArray)puzzle["completedSentTo"]).Add(memberId);
            }
            ((JArray)puzzle["completedSentTo"]).Add(playerId);
            return new List<JObject> { end, PuzzleLinkMessage(puzzle, playerId, request) };
        }

        #region Puzzle data

        private static IEnumerable<JObject> Puzzles()
        {
            return ((JArray)data["puzzles"]).Cast<JObject>().Select(StoredPuzzle);
        }

        // the puzzle with the state the stand-in keeps for it while it runs
        private static JObject StoredPuzzle(JObject puzzle)
        {
            foreach (string field in new[] { "groupIds", "playerIds", "chats", "discussing", "completedSentTo", "actualSolutions" })
            {
                if (puzzle[field] == null || puzzle[field].Type != JTokenType.Array)
                {
                    puzzle[field] = new JArray();
                }
            }
            if (puzzle["solvers"] == null)
            {
                puzzle["solvers"] = new JObject();
            }
            return puzzle;
        }

        private static JObject FindPuzzle(long puzzleId)
        {
            return Puzzles().FirstOrDefault(p => (long)p["puzzleId"] == puzzleId);
        }

        // the players the puzzle is posted to: the members of its groups and its players, with its owner
        private static IEnumerable<long> PuzzleMembers(JObject puzzle)
        {
            List<long> groupIds = ((JArray)puzzle["groupIds"]).Select(id => (long)id).ToList();
            return ((JArray)data["chatGroups"]).Cast<JObject>().Where(g => groupIds.Contains((long)g["groupId"]))
                .SelectMany(g => ((JArray)g["members"]).Select(m => (long)m))
                .Concat(((JArray)puzzle["playerIds"]).Select(id => (long)id))
                .Append((long)puzzle["ownerId"]).Distinct();
        }

        private static bool SeesPuzzle(JObject puzzle, long playerId)
        {
            return PuzzleMembers(puzzle).Contains(playerId);
        }

        private static JObject Solver(JObject puzzle, long playerId)
        {
            JObject solvers = (JObject)puzzle["solvers"];
            if (solvers[playerId.ToString()] == null)
            {
                solvers[playerId.ToString()] = new JObject { ["variations"] = new JArray(), ["wrongAttempts"] = new JArray() };
            }
            return (JObject)solvers[playerId.ToString()];
        }

        private static IEnumerable<JProperty> SubmittedSolvers(JObject puzzle)
        {
            return ((JObject)puzzle["solvers"]).Properties().Where(s => (bool?)s.Value["submitted"] == true);
        }

        private static string[] Moves(JToken moveNames)
        {
            return ((string)moveNames ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // the score by ABFeatures.puzzleRating of the puzzle's difficulty: right variations, wrong attempts, time bonus
        private static int PuzzleScore(JObject puzzle, JObject solver)
        {
            JObject rating = ((JArray)data["abFeatures"]["puzzleRating"]).Cast<JObject>()
                .FirstOrDefault(r => (int)r["difficultyLevel"] == (int)puzzle["difficulty"]);
            if (rating == null)
            {
                return 0;
            }
            int right = ((JArray)solver["variations"]).Count(v => (bool)v["isValid"]);
            int score = right * (int)rating["correctVariation"] + ((JArray)solver["wrongAttempts"]).Count * (int)rating["wrontAttempt"];
            List<long> times = ((JArray)rating["timeList"]).Select(t => (long)t).ToList();
            List<int> bonuses = ((JArray)rating["timeBonusList"]).Select(b => (int)b).ToList();
            // the first time limit the solver was within (as the score popup reads it); the last bonus is for an unsolved puzzle
            int index = right == 0 ? -1 : times.Take(times.Count - 1).ToList().FindIndex(t => (long)solver["timeTaken"] <= t);
            return score + bonuses[index < 0 ? bonuses.Count - 1 : index];
        }

        #endregion

        #region Puzzle messages

        // PuzzleLink (1300003) of the puzzle as the player sees it
        private static JObject PuzzleLinkMessage(JObject puzzle, long playerId, JObject request)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long ownerId = (long)puzzle["ownerId"];
            bool completed = puzzle["completedTime"] != null;
            bool expired = now >= (long)puzzle["expiryTime"];
            JObject solver = ((JObject)puzzle["solvers"])[playerId.ToString()] as JObject;
            int status = completed ? 5 : ownerId == playerId || expired ? 4
                : solver != null && (bool?)solver["submitted"] == true ? 3 : solver != null && solver["pickedTime"] != null ? 2 : 1;

            JObject link = NewMessage(1300003, request);
            link["playerId"] = playerId;
            link["puzzle"] = PuzzleMessage(puzzle, playerId, request);
            link["status"] = status;
            link["timeElapsed"] = status == 2 ? now - (long)solver["pickedTime"] : 0;
            link["expiryTime"] = Math.Max(0, (long)puzzle["expiryTime"] - now);
            link["completedTime"] = puzzle["completedTime"] ?? 0;
            link["totalParticipants"] = PuzzleMembers(puzzle).Count(id => id != ownerId);
            link["solvingParticipants"] = status >= 4 ? SubmittedSolvers(puzzle).Count()
                : ((JObject)puzzle["solvers"]).Properties().Count(s => s.Value["pickedTime"] != null);
            return link;
        }

        // Puzzle (1300001): the solutions go to its owner only, and to all once the puzzle is discussed
        private static JObject PuzzleMessage(JObject puzzle, long playerId, JObject request)
        {
            JObject message = NewMessage(1300001, request);
            foreach (string field in new[] { "puzzleId", "institutionId", "difficulty", "isWhiteToPlay", "result", "moveCount", "description", "fen" })
            {
                message[field] = puzzle[field];
            }
            message["owner"] = PlayerPuzzleMessage(puzzle, FindPlayerById((long)puzzle["ownerId"]), request);
            bool solutionsShown = (long)puzzle["ownerId"] == playerId || puzzle["completedTime"] != null
                || DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() >= (long)puzzle["expiryTime"];
            message["actualSolutions"] = new JArray(solutionsShown
                ? ((JArray)puzzle["actualSolutions"]).Select(s => PuzzleVariationMessage((JObject)s, request)) : new JObject[0]);
            return message;
        }

        // PlayerPuzzle (1300014): the player with his solving state of the puzzle
        private static JObject PlayerPuzzleMessage(JObject puzzle, JObject player, JObject request)
        {
            JObject message = PlayerChatMessage(player, request);
            message["messageId"] = 1300014;
            JObject solver = ((JObject)puzzle["solvers"])[(string)player["playerId"]] as JObject;
            bool submitted = solver != null && (bool?)solver["submitted"] == true;
            message["timeTaken"] = submitted ? solver["timeTaken"] : 0;
            message["status"] = submitted ? 2 : solver != null && solver["pickedTime"] != null ? 1 : 0;
            message["myScore"] = submitted ? solver["myScore"] : 0;
            message["wrongAttempts"] = new JArray(solver != null ? ((JArray)solver["wrongAttempts"]).Select(v => PuzzleVariationMessage((JObject)v, request)) : new JObject[0]);
            message["submittedVariations"] = new JArray(submitted ? ((JArray)solver["variations"]).Select(v => PuzzleVariationMessage((JObject)v, request)) : new JObject[0]);
            return message;
        }

        // the players who picked the puzzle
        private static IEnumerable<JObject> PuzzleParticipants(JObject puzzle, JObject request)
        {
            return ((JObject)puzzle["solvers"]).Properties().Where(s => s.Value["pickedTime"] != null)
                .Select(s => FindPlayerById(long.Parse(s.Name))).Where(p => p != null)
                .Select(p => PlayerPuzzleMessage(puzzle, p, request));
        }

        private static JObject PuzzleVariationMessage(JObject variation, JObject request)
        {
            JObject message = NewMessage(1300002, request);
            message["moveNames"] = variation["moveNames"] ?? "";
            message["moveNotations"] = variation["moveNotations"] ?? "";
            message["variationName"] = variation["variationName"] ?? "";
            message["isValid"] = variation["isValid"] ?? true;
            return message;
        }

        #endregion
    }
}
