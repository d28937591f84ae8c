// Game server stand-in (not rebuilt), wars and live games: their boards, moves, clocks, chat, draw, resign, team votes, the computer's moves: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> gameHandlers = new Dictionary<int, Handler>()
        {
            { 1500005, OnNewGameCreationRequest },
            { 1200019, OnBroadCastNewGameRequest },
            { 1500007, OnAcceptGame },
            { 1500010, OnCancelNewGameRequest },
            { 1500012, OnWithdrawGameJoinRequest },
            { 1500001, OnMyWarsRequest },
            { 1500014, OnCompletedGameInfoRequest },
            { 1400018, OnPlayerJoin },
            { 1400022, OnWatchWar },
            { 1400023, OnUnwatchWar },
            { 1400006, OnMakeMoveRequest },
            { 1400012, OnSendGameChat },
            { 1400008, OnGameEndRequest },
            { 1400009, OnGameEndResponse },
            { 1400010, OnSendMoveSuggestion },
            { 1400011, OnSendGameEndSuggestion },
            { 1400015, OnChatVoteRequest },
            { 1400019, OnLobbyRequest },
        };

        private const string START_FEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
        // GameLinkStatus: 1 open, 3 game started, 4 running, 5 completed, 6 cancelled
        private const int LINK_OPEN = 1, LINK_RUNNING = 4, LINK_COMPLETED = 5, LINK_CANCELLED = 6;
        // GameEnd.winType
        private const int WIN_CHECKMATE = 1, WIN_RESIGN = 2, WIN_TIMEOUT = 3, WIN_STALEMATE = 4, WIN_AGREED = 8;

        // game templates of NewGameCreationRequest, by templateId, until broadcast as a war
        private static readonly Dictionary<long, JObject> gameTemplates = new Dictionary<long, JObject>();
        // live and completed boards, by boardId; data.json's "games" lists the running ones with their players
        private static readonly Dictionary<long, Board> boards = new Dictionary<long, Board>();
        private static long nextId = 1;
        // the clocks run out on the server: checked every half second
        private static readonly Timer flagTimer = new Timer(CheckFlags, null, 500, 500);

        private class Board
        {
            public long BoardId, GameLinkId, WhiteTeamId, BlackTeamId;
            public int GameType, ComputerLevel;
            public JObject Template;
            public List<long> White = new List<long>(), Black = new List<long>(), Watchers = new List<long>();
            public List<string> Moves = new List<string>();
            public List<long> MoveTimes = new List<long>();
            public long WhiteTime, BlackTime, Increment;
            public DateTime TurnStart = DateTime.UtcNow;
            public JArray Chats = new JArray();
            public long DrawOfferTeam;
            public JObject End;
            public JObject TournamentGameInfo;

            public bool WhiteToMove { get { return Moves.Count % 2 == 0; } }
            public long TeamOf(long playerId) { return White.Contains(playerId) ? WhiteTeamId : Black.Contains(playerId) ? BlackTeamId : 0; }
            public List<long> Team(long teamId) { return teamId == WhiteTeamId ? White : Black; }
            public IEnumerable<long> Everyone { get { return White.Concat(Black).Concat(Watchers).Where(p => p > 0).Distinct(); } }
        }

        #region Wars

        private static List<JObject> OnNewGameCreationRequest(Connection connection, JObject request)
        {
            long templateId = nextId++;
            gameTemplates[templateId] = request;
            JObject response = NewMessage(1500006, request);
            response["templateId"] = templateId;
            response["errorMessage"] = "";
            return One(response);
        }

        // the template becomes a war: its link goes as a chat message to the creator and the chosen groups' members;
        // against the computer the game starts at once
        private static List<JObject> OnBroadCastNewGameRequest(Connection connection, JObject request)
        {
            JObject creation;
            if (!gameTemplates.TryGetValue((long)request["templateId"], out creation))
            {
                return new List<JObject>();
            }
            gameTemplates.Remove((long)request["templateId"]);
            long playerId = (long)request["playerId"];
            JObject template = (JObject)creation["gameTemplate"];
            JObject war = new JObject
            {
                ["gameLinkId"] = nextId++,
                ["creatorId"] = playerId,
                ["template"] = template,
                ["institutionId"] = creation["institutionId"] ?? 0,
                ["isRated"] = creation["isRated"] ?? false,
                ["colorPreference"] = creation["colorPreference"] ?? 2,
                ["groupIds"] = request["groupIds"] ?? new JArray(),
                ["teamA"] = new JArray(playerId),
                ["teamB"] = new JArray(),
                ["linkStatus"] = LINK_OPEN,
                ["runningBoardId"] = 0,
                ["winTeam"] = 0,
                ["winType"] = 0,
                ["completedTime"] = 0,
                ["sentTime"] = Now(),
            };
            ((JArray)data["wars"]).Add(war);

            int computerLevel = (int?)template["computerLevel"] ?? 0;
            if (computerLevel > 0)
            {
                ((JArray)war["teamB"]).Add(0L);
                StartWarGame(war, request);
                return new List<JObject>();
            }
            SendWarLink(war, request);
            return new List<JObject>();
        }

        private static List<JObject> OnAcceptGame(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject war = FindWar((long)request["gameLinkId"]);
            if (war == null || (int)war["linkStatus"] != LINK_OPEN || WarPlayers(war).Contains(playerId))
            {
                return One(AcceptGameResponse(war, request));
            }
            JArray team = (bool)request["joinTeamA"] && TeamSize(war, true) > ((JArray)war["teamA"]).Count ? (JArray)war["teamA"] : (JArray)war["teamB"];
            team.Add(playerId);

            SendTo(playerId, AcceptGameResponse(war, request));
            if (((JArray)war["teamA"]).Count >= TeamSize(war, true) && ((JArray)war["teamB"]).Count >= TeamSize(war, false))
            {
                StartWarGame(war, request);
            }
            SendWarLink(war, request);
            return new List<JObject>();
        }

        private static List<JObject> OnCancelNewGameRequest(Connection connection, JObject request)
        {
            JObject war = FindWar((long)request["gameLinkId"]);
            bool success = war != null && (long)war["creatorId"] == (long)request["playerId"] && (int)war["linkStatus"] < LINK_RUNNING;
            if (success)
            {
                war["linkStatus"] = LINK_CANCELLED;
                SendWarLink(war, request);
            }
            JObject response = NewMessage(1500011, request);
            response["gameLinkId"] = request["gameLinkId"];
            response["success"] = success;
            return One(response);
        }

        private static List<JObject> OnWithdrawGameJoinRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject war = FindWar((long)request["gameLinkId"]);
            bool success = war != null && (int)war["linkStatus"] < LINK_RUNNING && (long)war["creatorId"] != playerId && WarPlayers(war).Contains(playerId);
            if (success)
            {
                foreach (string team in new[] { "teamA", "teamB" })
                {
                    war[team] = new JArray(((JArray)war[team]).Where(p => (long)p != playerId));
                }
                SendWarLink(war, request);
            }
            JObject response = NewMessage(1500013, request);
            response["gameLinkId"] = request["gameLinkId"];
            response["success"] = success;
            return One(response);
        }

        // the player's running wars
        private static List<JObject> OnMyWarsRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject response = NewMessage(1500002, request);
            response["warsList"] = new JArray(((JArray)data["wars"]).Cast<JObject>()
                .Where(w => (int)w["linkStatus"] == LINK_RUNNING && WarPlayers(w).Contains(playerId))
                .Select(w => GameLinkMessage(w, 1500003, request)));
            return One(response);
        }

        private static List<JObject> OnCompletedGameInfoRequest(Connection connection, JObject request)
        {
            Board board;
            if (!boards.TryGetValue((long)request["boardId"], out board) || board.End == null)
            {
                return new List<JObject>();
            }
            long playerId = (long)request["playerId"];
            JObject response = NewMessage(1500015, request);
            response["boardId"] = board.BoardId;
            response["moveList"] = string.Join(" ", board.Moves);
            response["moveTimeList"] = new JArray(board.MoveTimes);
            response["whiteTeamId"] = board.WhiteTeamId;
            response["whiteTeamPlayers"] = new JArray(board.White.Select(p => GamePlayerMessage(p, 1500009, board, request)));
            response["blackTeamId"] = board.BlackTeamId;
            response["blackTeamPlayers"] = new JArray(board.Black.Select(p => GamePlayerMessage(p, 1500009, board, request)));
            response["gameTime"] = board.Template["duration"];
            response["incrementTime"] = board.Increment;
            response["isMoveTimeConsidered"] = board.Template["isMoveTimeConsidered"] ?? false;
            response["gameType"] = board.GameType;
            response["gameVariation"] = board.Template["gameVariation"] ?? 1;
            response["gameSubVariation"] = board.Template["gameSubVariation"] ?? 1;
            response["maxPlayersInMyTeam"] = Math.Max(board.White.Count, board.Black.Count);
            response["isMyColorWhite"] = !board.Black.Contains(playerId);
            response["initialFen"] = START_FEN;
            response["chatList"] = board.Chats.ToString(Newtonsoft.Json.Formatting.None);
            response["computerLevel"] = board.ComputerLevel;
            foreach (string field in new[] { "winnerId", "winState", "winType", "winnerTeamRating", "loserTeamRating", "gameEndDate" })
            {
                response[field] = board.End[field];
            }
            return One(response);
        }

        #endregion

        #region Boards

        // starts a game on a new board for the two teams (player 0 is the computer) and sends each player the
        // board's messages; a tournament passes its TournamentGameInfo (1400024) to go with them
        private static Board StartGame(List<long> white, List<long> black, JObject template, int gameType, long gameLinkId, JObject request, JObject tournamentGameInfo = null)
        {
            long boardId = nextId++;
            Board board = new Board
            {
                BoardId = boardId,
                GameLinkId = gameLinkId,
                WhiteTeamId = boardId * 10 + 1,
                BlackTeamId = boardId * 10 + 2,
                GameType = gameType,
                ComputerLevel = (int?)template["computerLevel"] ?? 0,
                Template = template,
                White = white,
                Black = black,
                WhiteTime = (long)template["duration"],
                BlackTime = (long)template["duration"],
                Increment = (long?)template["incrementTime"] ?? 0,
                TournamentGameInfo = tournamentGameInfo,
            };
            boards[boardId] = board;
            ((JArray)data["games"]).Add(new JObject { ["boardId"] = boardId, ["players"] = new JArray(white.Concat(black).Where(p => p > 0)) });
            foreach (long playerId in white.Concat(black).Where(p => p > 0))
            {
                SendBoard(board, playerId, request);
            }
            PlayComputer(board, request);
            return board;
        }

        private static void StartWarGame(JObject war, JObject request)
        {
            JObject template = (JObject)war["template"];
            List<long> teamA = ((JArray)war["teamA"]).Select(p => (long)p).ToList();
            List<long> teamB = ((JArray)war["teamB"]).Select(p => (long)p).ToList();
            bool teamAWhite = (int)war["colorPreference"] != 1;
            war["linkStatus"] = LINK_RUNNING;
            Board board = StartGame(teamAWhite ? teamA : teamB, teamAWhite ? teamB : teamA, template, (int?)template["gameType"] ?? 1, (long)war["gameLinkId"], request);
            war["runningBoardId"] = board.BoardId;
        }

        // GameStart, BoardSetup, (TournamentGameInfo), PlayerList, CurrentBoardState, GameChatList: a player's view of the board
        private static void SendBoard(Board board, long playerId, JObject request)
        {
            bool white = !board.Black.Contains(playerId);
            List<long> team = white ? board.White : board.Black;

            JObject gameStart = BoardMessage(1400001, board, request);
            gameStart["gameType"] = board.GameType;
            gameStart["computerLevel"] = board.ComputerLevel;
            gameStart["maxPlayersInMyTeam"] = board.Watchers.Contains(playerId) && board.TeamOf(playerId) == 0 ? 1 : team.Count;
            gameStart["name"] = board.Template["name"] ?? "";
            SendTo(playerId, gameStart);

            JObject setup = BoardMessage(1400002, board, request);
            setup["initialFen"] = START_FEN;
            setup["gameVariation"] = board.Template["gameVariation"] ?? 1;
            setup["gameSubVariation"] = board.Template["gameSubVariation"] ?? 1;
            setup["gameTime"] = board.Template["duration"];
            setup["incrementTime"] = board.Increment;
            setup["isMyColorWhite"] = white;
            setup["amIActive"] = board.TeamOf(playerId) != 0;
            setup["isMoveTimeConsidered"] = board.Template["isMoveTimeConsidered"] ?? false;
            SendTo(playerId, setup);

            if (board.TournamentGameInfo != null)
            {
                SendTo(playerId, board.TournamentGameInfo);
            }

            SendTo(playerId, PlayerListMessage(board, request));

            JObject state = BoardMessage(1400005, board, request);
            state["moveList"] = string.Join(" ", board.Moves);
            state["whiteTimeRemaining"] = TimeLeft(board, true);
            state["blackTimeRemaining"] = TimeLeft(board, false);
            SendTo(playerId, state);

            long teamId = board.TeamOf(playerId);
            JObject chats = BoardMessage(1400013, board, request);
            chats["chatList"] = new JArray(board.Chats.Cast<JObject>().Where(c => (long)c["teamId"] == 0 || (long)c["teamId"] == teamId));
            SendTo(playerId, chats);

            if (board.End != null)
            {
                SendTo(playerId, board.End);
            }
        }

        // a player back in the game (at login, or after a wrong move): the board as it stands
        private static List<JObject> OnPlayerJoin(Connection connection, JObject request)
        {
            Board board;
            long playerId = (long)request["playerId"];
            if (!boards.TryGetValue((long)request["boardId"], out board) || (board.TeamOf(playerId) == 0 && !board.Watchers.Contains(playerId)))
            {
                return One(NewMessage(1400021, request));
            }
            SendBoard(board, playerId, request);
            return new List<JObject>();
        }

        private static List<JObject> OnWatchWar(Connection connection, JObject request)
        {
            Board board;
            long playerId = (long)request["playerId"];
            if (!boards.TryGetValue((long)request["boardId"], out board))
            {
                return One(NewMessage(1400021, request));
            }
            if (!board.Watchers.Contains(playerId))
            {
                board.Watchers.Add(playerId);
            }
            SendBoard(board, playerId, request);
            return new List<JObject>();
        }

        private static List<JObject> OnUnwatchWar(Connection connection, JObject request)
        {
            Board board;
            if (boards.TryGetValue((long)request["boardId"], out board))
            {
                board.Watchers.Remove((long)request["playerId"]);
            }
            return new List<JObject>();
        }

        private static List<JObject> OnMakeMoveRequest(Connection connection, JObject request)
        {
            Board board;
            long playerId = (long)request["playerId"];
            if (!boards.TryGetValue((long)request["boardId"], out board) || board.End != null
                || board.TeamOf(playerId) != (board.WhiteToMove ? board.WhiteTeamId : board.BlackTeamId))
            {
                JObject invalid = NewMessage(1400007, request);
                invalid["boardId"] = request["boardId"];
                invalid["teamId"] = request["teamId"];
                invalid["moveName"] = "INVALID";
                return One(invalid);
            }
            PlayMove(board, (string)request["moveName"], request);
            PlayComputer(board, request);
            return new List<JObject>();
        }

        // the move, with the clocks, to everyone on the board; the mover's clock stops, the increment is added
        private static void PlayMove(Board board, string moveName, JObject request)
        {
            bool white = board.WhiteToMove;
            long spent = (long)(DateTime.UtcNow - board.TurnStart).TotalMilliseconds;
            if (white)
            {
                board.WhiteTime = board.WhiteTime - spent + board.Increment;
            }
            else
            {
                board.BlackTime = board.BlackTime - spent + board.Increment;
            }
            board.TurnStart = DateTime.UtcNow;
            board.Moves.Add(moveName);
            board.MoveTimes.Add(spent);
            board.DrawOfferTeam = 0;

            JObject response = BoardMessage(1400007, board, request);
            response["teamId"] = white ? board.WhiteTeamId : board.BlackTeamId;
            response["moveName"] = moveName;
            response["whiteTimeRemaining"] = board.WhiteTime;
            response["blackTimeRemaining"] = board.BlackTime;
            SendToBoard(board, response);
        }

        private static List<JObject> OnSendGameChat(Connection connection, JObject request)
        {
            Board board;
            if (!boards.TryGetValue((long)request["boardId"], out board))
            {
                return new List<JObject>();
            }
            JObject chat = GameChat(board, request, 6);
            chat["chatMessage"] = request["chatMessage"];
            chat["replyChatId"] = request["replyChatId"] ?? 0;
            AddChat(board, chat);
            return new List<JObject>();
        }

        // a draw offer goes to the other team (one a move); a resignation ends the game
        private static List<JObject> OnGameEndRequest(Connection connection, JObject request)
        {
            Board board;
            long teamId = boards.TryGetValue((long)request["boardId"], out board) ? board.TeamOf((long)request["playerId"]) : 0;
            if (teamId == 0 || board.End != null)
            {
                return new List<JObject>();
            }
            TeamEndRequest(board, teamId, (int)request["requestType"], request);
            return new List<JObject>();
        }

        private static void TeamEndRequest(Board board, long teamId, int requestType, JObject request)
        {
            long otherTeamId = teamId == board.WhiteTeamId ? board.BlackTeamId : board.WhiteTeamId;
            if (requestType != 1)
            {
                EndGame(board, otherTeamId, 1, WIN_RESIGN, request);
            }
            else if (board.DrawOfferTeam == 0)
            {
                board.DrawOfferTeam = teamId;
                if (board.ComputerLevel > 0)
                {
                    // the computer plays on
                    JObject declined = BoardMessage(1400009, board, request);
                    declined["teamId"] = otherTeamId;
                    declined["acceptType"] = false;
                    SendToTeam(board, teamId, declined);
                    return;
                }
                JObject offer = BoardMessage(1400008, board, request);
                offer["teamId"] = teamId;
                offer["requestType"] = requestType;
                SendToTeam(board, otherTeamId, offer);
            }
        }

        // the answer to a draw offer: to the team that offered it; an accepted one ends the game drawn
        private static List<JObject> OnGameEndResponse(Connection connection, JObject request)
        {
            Board board;
            long teamId = boards.TryGetValue((long)request["boardId"], out board) ? board.TeamOf((long)request["playerId"]) : 0;
            if (teamId == 0 || board.End != null || board.DrawOfferTeam == 0 || board.DrawOfferTeam == teamId)
            {
                return new List<JObject>();
            }
            if ((bool)request["acceptType"])
            {
                EndGame(board, 0, 2, WIN_AGREED, request);
                return new List<JObject>();
            }
            JObject response = BoardMessage(1400009, board, request);
            response["teamId"] = teamId;
            response["acceptType"] = false;
            SendToTeam(board, board.DrawOfferTeam, response);
            // the clocks ran while the offer waited: both sides get them
            JObject timeSync = BoardMessage(1400025, board, request);
            timeSync["isWhiteToPlay"] = board.WhiteToMove;
            timeSync["whiteTimeRemaining"] = TimeLeft(board, true);
            timeSync["blackTimeRemaining"] = TimeLeft(board, false);
            SendToBoard(board, timeSync);
            return new List<JObject>();
        }

        // leaving a running game: a player alone resigns (a daily game waits for the next move); a team member leaves the team
        private static List<JObject> OnLobbyRequest(Connection connection, JObject request)
        {
            Board board;
            long playerId = (long)request["playerId"];
            long teamId = boards.TryGetValue((long)request["boardId"], out board) ? board.TeamOf(playerId) : 0;
            if (teamId != 0 && board.End == null && (int?)board.Template["gameSubVariation"] != 5)
            {
                List<long> team = board.Team(teamId);
                if (team.Count == 1)
                {
                    EndGame(board, teamId == board.WhiteTeamId ? board.BlackTeamId : board.WhiteTeamId, 1, WIN_RESIGN, request);
                }
                else
                {
                    team.Remove(playerId);
                    SendToBoard(board, PlayerListMessage(board, request));
                }
            }
            JObject response = NewMessage(1400020, request);
            response["boardId"] = request["boardId"];
            response["success"] = true;
            return One(response);
        }

        // GameEnd to everyone on the board; the war is completed and its link updated
        private static void EndGame(Board board, long winnerTeamId, int winState, int winType, JObject request)
        {
            JObject end = BoardMessage(1400017, board, request);
            end["winnerId"] = winnerTeamId;
            end["winState"] = winState;
            end["winType"] = winType;
            end["winnerTeamRating"] = 0;
            end["loserTeamRating"] = 0;
            end["gameEndDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            end["moveTimeList"] = new JArray(board.MoveTimes);
            board.End = end;
            SendToBoard(board, end);
            if (board.TournamentGameInfo != null)
            {
                TournamentGameEnded(board, end, request);
            }

            JArray games = (JArray)data["games"];
            foreach (JToken game in games.Where(g => (long)g["boardId"] == board.BoardId).ToList())
            {
                games.Remove(game);
            }

            JObject war = FindWar(board.GameLinkId);
            if (war != null)
            {
                bool teamAWhite = (int)war["colorPreference"] != 1;
                war["linkStatus"] = LINK_COMPLETED;
                war["winTeam"] = winState == 2 ? 3 : (winnerTeamId == board.WhiteTeamId) == teamAWhite ? 1 : 2;
                war["winType"] = winType;
                war["completedTime"] = Now();
                SendWarLink(war, request);
            }
        }

        private static void CheckFlags(object state)
        {
            lock (dataLock)
            {
                foreach (Board board in boards.Values.Where(b => b.End == null).ToList())
                {
                    if (TimeLeft(board, board.WhiteToMove) <= 0)
                    {
                        JObject request = new JObject { ["playerId"] = board.White.Concat(board.Black).Max() };
                        EndGame(board, board.WhiteToMove ? board.BlackTeamId : board.WhiteTeamId, 1, WIN_TIMEOUT, request);
                    }
                }
            }
        }

        #endregion

        #region Team votes

        // a move suggestion is a team chat the team votes on
        private static List<JObject> OnSendMoveSuggestion(Connection connection, JObject request)
        {
            Board board;
            if (!boards.TryGetValue((long)request["boardId"], out board) || board.TeamOf((long)request["playerId"]) == 0)
            {
                return new List<JObject>();
            }
            JObject chat = GameChat(board, request, 1);
            chat["teamId"] = board.TeamOf((long)request["playerId"]);
            chat["canVote"] = request["canVote"] ?? true;
            chat["moveNames"] = request["moveNames"];
            chat["moveNotations"] = request["moveNotations"];
            chat["replyChatId"] = request["replyChatId"] ?? 0;
            chat["startingMoveNumber"] = request["startingMoveNumber"] ?? 0;
            chat["isWhiteMove"] = request["isWhiteMove"] ?? board.WhiteToMove;
            chat["moveCount"] = board.Moves.Count;
            AddChat(board, chat);
            CountVotes(board, chat, request);
            return new List<JObject>();
        }

        // a draw or resignation suggestion (endType 1 draw, 2 resign) is a team chat the team votes on
        private static List<JObject> OnSendGameEndSuggestion(Connection connection, JObject request)
        {
            Board board;
            if (!boards.TryGetValue((long)request["boardId"], out board) || board.TeamOf((long)request["playerId"]) == 0)
            {
                return new List<JObject>();
            }
            int endType = (int)request["endType"];
            JObject chat = GameChat(board, request, endType == 1 ? 2 : 3);
            chat["teamId"] = board.TeamOf((long)request["playerId"]);
            chat["canVote"] = true;
            chat["endType"] = endType;
            chat["moveCount"] = board.Moves.Count;
            AddChat(board, chat);
            CountVotes(board, chat, request);
            return new List<JObject>();
        }

        private static List<JObject> OnChatVoteRequest(Connection connection, JObject request)
        {
            Board board;
            long playerId = (long)request["playerId"];
            if (!boards.TryGetValue((long)request["boardId"], out board))
            {
                return new List<JObject>();
            }
            JObject chat = board.Chats.Cast<JObject>().FirstOrDefault(c => (int)c["chatId"] == (int)request["chatId"]);
            if (chat == null || (long)chat["teamId"] != board.TeamOf(playerId))
            {
                return new List<JObject>();
            }
            JArray voted = (JArray)chat["votedPlayers"];
            voted.Remove(voted.FirstOrDefault(p => (long)p == playerId));
            if ((bool)request["vote"])
            {
                voted.Add(playerId);
            }
            JObject response = BoardMessage(1400016, board, request);
            response["chatId"] = chat["chatId"];
            response["votedPlayers"] = voted.DeepClone();
            SendToTeam(board, (long)chat["teamId"], response);
            CountVotes(board, chat, request);
            return new List<JObject>();
        }

        // a suggestion that more than half the team voted for, made for the move it was made at, is the team's choice
        private static void CountVotes(Board board, JObject chat, JObject request)
        {
            long teamId = (long)chat["teamId"];
            if (board.End != null || (int)chat["moveCount"] != board.Moves.Count || ((JArray)chat["votedPlayers"]).Count * 2 <= board.Team(teamId).Count)
            {
                return;
            }
            if ((int)chat["chatType"] == 1)
            {
                if (teamId == (board.WhiteToMove ? board.WhiteTeamId : board.BlackTeamId))
                {
                    // the move, then its display in the team's chat (which closes the members' move recorders)
                    JObject display = GameChat(board, request, 7);
                    display["teamId"] = teamId;
                    display["moveNames"] = ((string)chat["moveNames"]).Split(' ')[0];
                    display["moveNotations"] = ((string)chat["moveNotations"] ?? "").Split(' ')[0];
                    display["startingMoveNumber"] = chat["startingMoveNumber"];
                    display["isWhiteMove"] = chat["isWhiteMove"];
                    PlayMove(board, (string)display["moveNames"], request);
                    AddChat(board, display);
                    PlayComputer(board, request);
                }
            }
            else
            {
                TeamEndRequest(board, teamId, (int)chat["endType"], request);
            }
        }

        #endregion

        #region Computer

        // the computer's side plays a legal move of the position (no strength: any that the rules allow) after a
        // second's thought; with none, the game ends by checkmate or stalemate
        private static void PlayComputer(Board board, JObject request)
        {
            int moveCount = board.Moves.Count;
            if (board.End != null || !(board.WhiteToMove ? board.White : board.Black).Contains(0L))
            {
                return;
            }
            Timer thinking = null;
            thinking = new Timer(state =>
            {
                lock (dataLock)
                {
                    thinking.Dispose();
                    if (board.End == null && board.Moves.Count == moveCount)
                    {
                        PlayComputerMove(board, request);
                    }
                }
            });
            thinking.Change(1000, Timeout.Infinite);
        }

        private static void PlayComputerMove(Board board, JObject request)
        {
            Position position = new Position(board.Moves);
            List<string> moves = position.LegalMoves();
            if (moves.Count == 0)
            {
                bool mated = position.InCheck(position.WhiteToMove);
                EndGame(board, mated ? (board.WhiteToMove ? board.BlackTeamId : board.WhiteTeamId) : 0, mated ? 1 : 2, mated ? WIN_CHECKMATE : WIN_STALEMATE, request);
                return;
            }
            PlayMove(board, moves[new Random().Next(moves.Count)], request);
        }

        // the position after the moves (from the standard start): pieces as FEN letters, '.' for empty
        private class Position
        {
            private readonly char[,] squares = new char[8, 8];
            public bool WhiteToMove = true;
            private string castling = "KQkq";
            private int enPassantFile = -1;

            public Position(List<string> moves)
            {
                string[] rows = START_FEN.Split(' ')[0].Split('/');
                for (int r = 0; r < 8; r++)
                {
                    int file = 0;
                    foreach (char c in rows[7 - r])
                    {
                        if (char.IsDigit(c))
                        {
                            for (int i = 0; i < c - '0'; i++) squares[file++, r] = '.';
                        }
                        else
                        {
                            squares[file++, r] = c;
                        }
                    }
                }
                foreach (string move in moves)
                {
                    Apply(move);
                }
            }

            private Position(Position other)
            {
                Array.Copy(other.squares, squares, 64);
                WhiteToMove = other.WhiteToMove;
                castling = other.castling;
                enPassantFile = other.enPassantFile;
            }

            private static bool IsWhite(char piece) { return char.IsUpper(piece); }

            public void Apply(string move)
            {
                int ff = move[0] - 'a', fr = move[1] - '1', tf = move[2] - 'a', tr = move[3] - '1';
                char piece = squares[ff, fr];
                char kind = char.ToLower(piece);
                if (kind == 'p' && ff != tf && squares[tf, tr] == '.')
                {
                    squares[tf, fr] = '.';
                }
                if (kind == 'k' && Math.Abs(tf - ff) == 2)
                {
                    int rookFrom = tf > ff ? 7 : 0, rookTo = tf > ff ? 5 : 3;
                    squares[rookTo, fr] = squares[rookFrom, fr];
                    squares[rookFrom, fr] = '.';
                }
                squares[tf, tr] = move.Length > 4 ? (IsWhite(piece) ? char.ToUpper(move[4]) : char.ToLower(move[4])) : piece;
                squares[ff, fr] = '.';
                // a king or rook that moves (or a rook taken) loses its castling
                foreach (string square in new[] { move.Substring(0, 2), move.Substring(2, 2) })
                {
                    string lost = square == "e1" ? "KQ" : square == "e8" ? "kq" : square == "h1" ? "K" : square == "a1" ? "Q" : square == "h8" ? "k" : square == "a8" ? "q" : "";
                    foreach (char right in lost)
                    {
                        castling = castling.Replace(right.ToString(), "");
                    }
                }
                enPassantFile = kind == 'p' && Math.Abs(tr - fr) == 2 ? ff : -1;
                WhiteToMove = !WhiteToMove;
            }

            public List<string> LegalMoves()
            {
                List<string> legal = new List<string>();
                foreach (string move in PseudoMoves(WhiteToMove))
                {
                    Position after = new Position(this);
                    after.Apply(move);
                    if (!after.InCheck(WhiteToMove))
                    {
                        legal.Add(move);
                    }
                }
                return legal;
            }

            public bool InCheck(bool white)
            {
                for (int f = 0; f < 8; f++)
                {
                    for (int r = 0; r < 8; r++)
                    {
                        if (squares[f, r] == (white ? 'K' : 'k'))
                        {
                            return Attacked(f, r, !white);
                        }
                    }
                }
                return false;
            }

            // a pawn attacks the squares diagonally ahead of it, empty or not; the other pieces where they can move
            private bool Attacked(int file, int rank, bool byWhite)
            {
                int pawnRank = byWhite ? rank - 1 : rank + 1;
                foreach (int df in new[] { -1, 1 })
                {
                    if (On(file + df, pawnRank) && squares[file + df, pawnRank] == (byWhite ? 'P' : 'p'))
                    {
                        return true;
                    }
                }
                return PseudoMoves(byWhite, false).Any(m => char.ToLower(squares[m[0] - 'a', m[1] - '1']) != 'p' && m[2] - 'a' == file && m[3] - '1' == rank);
            }

            private static string Square(int f, int r) { return "" + (char)('a' + f) + (char)('1' + r); }

            private IEnumerable<string> PseudoMoves(bool white, bool withCastling = true)
            {
                int[][] knight = { new[] { 1, 2 }, new[] { 2, 1 }, new[] { 2, -1 }, new[] { 1, -2 }, new[] { -1, -2 }, new[] { -2, -1 }, new[] { -2, 1 }, new[] { -1, 2 } };
                int[][] straight = { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } };
                int[][] diagonal = { new[] { 1, 1 }, new[] { 1, -1 }, new[] { -1, 1 }, new[] { -1, -1 } };
                for (int f = 0; f < 8; f++)
                {
                    for (int r = 0; r < 8; r++)
                    {
                        char piece = squares[f, r];
                        if (piece == '.' || IsWhite(piece) != white)
                        {
                            continue;
                        }
                        string from = Square(f, r);
                        switch (char.ToLower(piece))
                        {
                            case 'p':
                                int dir = white ? 1 : -1, last = white ? 7 : 0;
                                List<string> targets = new List<string>();
                                if (On(f, r + dir) && squares[f, r + dir] == '.')
                                {
                                    targets.Add(Square(f, r + dir));
                                    if (r == (white ? 1 : 6) && squares[f, r + 2 * dir] == '.')
                                    {
                                        targets.Add(Square(f, r + 2 * dir));
                                    }
                                }
                                foreach (int df in new[] { -1, 1 })
                                {
                                    if (On(f + df, r + dir) && (Enemy(f + df, r + dir, white) || (enPassantFile == f + df && r == (white ? 4 : 3))))
                                    {
                                        targets.Add(Square(f + df, r + dir));
                                    }
                                }
                                foreach (string to in targets)
                                {
                                    if (to[1] - '1' == last)
                                    {
                                        foreach (char promoted in "qrbn") yield return from + to + promoted;
                                    }
                                    else
                                    {
                                        yield return from + to;
                                    }
                                }
                                break;
                            case 'n':
                            case 'k':
                                int[][] steps = char.ToLower(piece) == 'n' ? knight : straight.Concat(diagonal).ToArray();
                                foreach (int[] step in steps)
                                {
                                    if (On(f + step[0], r + step[1]) && (squares[f + step[0], r + step[1]] == '.' || Enemy(f + step[0], r + step[1], white)))
                                    {
                                        yield return from + Square(f + step[0], r + step[1]);
                                    }
                                }
                                if (char.ToLower(piece) == 'k' && withCastling && f == 4 && !InCheck(white))
                                {
                                    if (castling.Contains(white ? 'K' : 'k') && squares[5, r] == '.' && squares[6, r] == '.' && !Attacked(5, r, !white))
                                    {
                                        yield return from + Square(6, r);
                                    }
                                    if (castling.Contains(white ? 'Q' : 'q') && squares[3, r] == '.' && squares[2, r] == '.' && squares[1, r] == '.' && !Attacked(3, r, !white))
                                    {
                                        yield return from + Square(2, r);
                                    }
                                }
                                break;
                            default:
                                char kind = char.ToLower(piece);
                                int[][] lines = kind == 'r' ? straight : kind == 'b' ? diagonal : straight.Concat(diagonal).ToArray();
                                foreach (int[] line in lines)
                                {
                                    for (int tf = f + line[0], tr = r + line[1]; On(tf, tr); tf += line[0], tr += line[1])
                                    {
                                        if (squares[tf, tr] != '.' && !Enemy(tf, tr, white))
                                        {
                                            break;
                                        }
                                        yield return from + Square(tf, tr);
                                        if (squares[tf, tr] != '.')
                                        {
                                            break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            private static bool On(int f, int r) { return f >= 0 && f < 8 && r >= 0 && r < 8; }
            private bool Enemy(int f, int r, bool white) { return squares[f, r] != '.' && IsWhite(squares[f, r]) != white; }
        }

        #endregion

        #region Game messages

        private static JObject FindWar(long gameLinkId)
        {
            return ((JArray)data["wars"]).Cast<JObject>().FirstOrDefault(w => (long)w["gameLinkId"] == gameLinkId);
        }

        private static List<long> WarPlayers(JObject war)
        {
            return ((JArray)war["teamA"]).Concat((JArray)war["teamB"]).Select(p => (long)p).ToList();
        }

        // players a team needs: one, or for a team (gameType 2 both, 3 team B, 4 team A) every member of its group
        private static int TeamSize(JObject war, bool teamA)
        {
            int gameType = (int?)war["template"]["gameType"] ?? 1;
            bool isTeam = gameType == 2 || (gameType == 3 && !teamA) || (gameType == 4 && teamA);
            if (!isTeam)
            {
                return 1;
            }
            JArray groupIds = (JArray)war["groupIds"];
            long groupId = groupIds.Count > 1 && !teamA ? (long)groupIds[1] : (long)groupIds[0];
            JObject group = ((JArray)data["chatGroups"]).Cast<JObject>().FirstOrDefault(g => (long)g["groupId"] == groupId);
            int members = group != null ? ((JArray)group["members"]).Count : 1;
            // the creator plays in team A out of its group's count
            return teamA ? members : gameType == 3 ? members - 1 : members;
        }

        private static JObject AcceptGameResponse(JObject war, JObject request)
        {
            JObject response = NewMessage(1500008, request);
            response["gameLinkId"] = request["gameLinkId"];
            response["teamAPlayers"] = new JArray(war == null ? new JObject[0] : ((JArray)war["teamA"]).Select(p => PlayerMessage((long)p, 1500009, request)));
            response["teamBPlayers"] = new JArray(war == null ? new JObject[0] : ((JArray)war["teamB"]).Select(p => PlayerMessage((long)p, 1500009, request)));
            response["linkStatus"] = war == null ? LINK_CANCELLED : war["linkStatus"];
            response["acceptTime"] = Now();
            return response;
        }

        // the war link: a chat message of the GameLink type in each chosen group, to its members (the creator is one);
        // a change of the war updates those messages
        private static void SendWarLink(JObject war, JObject request)
        {
            JObject link = GameLinkMessage(war, 1200010, request);
            List<JObject> posted = Chats().Where(c => c["gameLink"] != null && (long)c["gameLink"]["gameLinkId"] == (long)war["gameLinkId"]).ToList();
            if (posted.Count == 0)
            {
                foreach (JObject group in ChatGroups().Where(g => ((JArray)war["groupIds"]).Any(id => (long)id == (long)g["groupId"])).ToList())
                {
                    PostChat(group, (long)war["creatorId"], 9, "", link);
                }
                return;
            }
            foreach (JObject chat in posted)
            {
                chat["gameLink"] = link;
                JObject group = ChatGroups().First(g => (long)g["groupId"] == (long)chat["groupId"]);
                foreach (long member in Members(group))
                {
                    SendTo(member, SingleChatMessage(chat, request));
                }
            }
        }

        private static JObject GameLinkMessage(JObject war, int messageId, JObject request)
        {
            JObject template = (JObject)war["template"].DeepClone();
            JArray groupIds = (JArray)war["groupIds"];
            JObject link = NewMessage(messageId, request);
            link["gameLinkId"] = war["gameLinkId"];
            link["description"] = template["name"] ?? "";
            link["teamAPlayers"] = new JArray(((JArray)war["teamA"]).Select(p => PlayerMessage((long)p, 1500009, request)));
            link["teamBPlayers"] = new JArray(((JArray)war["teamB"]).Select(p => PlayerMessage((long)p, 1500009, request)));
            link["currentFen"] = START_FEN;
            link["linkStatus"] = war["linkStatus"];
            link["joinStatus"] = 0;
            link["gameTemplate"] = template;
            link["institutionId"] = war["institutionId"];
            link["isRated"] = war["isRated"];
            link["expiryTime"] = (long)war["sentTime"] + 86400000L;
            link["runningBoardId"] = war["runningBoardId"];
            link["winTeam"] = war["winTeam"];
            link["winType"] = war["winType"];
            link["completedTime"] = war["completedTime"];
            link["selectedGroupNames"] = new JArray(((JArray)data["chatGroups"]).Cast<JObject>()
                .Where(g => groupIds.Any(id => (long)id == (long)g["groupId"])).Select(g => g["groupName"]));
            link["selectedGroupList"] = groupIds.DeepClone();
            link["computerLevel"] = template["computerLevel"] ?? 0;
            return link;
        }

        private static JObject GamePlayerMessage(long playerId, int messageId, Board board, JObject request)
        {
            JObject message = PlayerMessage(playerId, messageId, request);
            message["boardId"] = board.BoardId;
            return message;
        }

        private static JObject PlayerListMessage(Board board, JObject request)
        {
            JObject list = BoardMessage(1400003, board, request);
            list["whiteTeamId"] = board.WhiteTeamId;
            list["whiteTeamPlayers"] = new JArray(board.White.Select(p => GamePlayerMessage(p, 1400004, board, request)));
            list["blackTeamId"] = board.BlackTeamId;
            list["blackTeamPlayers"] = new JArray(board.Black.Select(p => GamePlayerMessage(p, 1400004, board, request)));
            return list;
        }

        private static JObject BoardMessage(int messageId, Board board, JObject request)
        {
            JObject message = NewMessage(messageId, request);
            message["boardId"] = board.BoardId;
            return message;
        }

        // a game chat (1400014) from the request's player; teamId 0 is seen by both teams
        private static JObject GameChat(Board board, JObject request, int chatType)
        {
            long playerId = (long)request["playerId"];
            JObject chat = BoardMessage(1400014, board, request);
            long teamId = (long?)request["teamId"] ?? 0;
            chat["chatId"] = board.Chats.Count + 1;
            chat["teamId"] = teamId == board.WhiteTeamId || teamId == board.BlackTeamId ? teamId : 0;
            chat["chatType"] = chatType;
            chat["chatOwner"] = GamePlayerMessage(playerId, 1400004, board, request);
            chat["canVote"] = false;
            chat["chatMessage"] = "";
            chat["votedPlayers"] = new JArray(playerId);
            chat["voteExpiry"] = 0;
            chat["replyPlayerName"] = "";
            chat["replyText"] = "";
            chat["replyChatId"] = 0;
            chat["sentTime"] = Now();
            return chat;
        }

        private static void AddChat(Board board, JObject chat)
        {
            board.Chats.Add(chat);
            if ((long)chat["teamId"] == 0)
            {
                SendToBoard(board, chat);
            }
            else
            {
                SendToTeam(board, (long)chat["teamId"], chat);
            }
        }

        private static long TimeLeft(Board board, bool white)
        {
            long left = white ? board.WhiteTime : board.BlackTime;
            if (board.End == null && board.WhiteToMove == white)
            {
                left -= (long)(DateTime.UtcNow - board.TurnStart).TotalMilliseconds;
            }
            return Math.Max(left, 0);
        }

        private static void SendToBoard(Board board, JObject message)
        {
            foreach (long playerId in board.Everyone)
            {
                SendTo(playerId, message);
            }
        }

        private static void SendToTeam(Board board, long teamId, JObject message)
        {
            foreach (long playerId in board.Team(teamId).Where(p => p > 0))
            {
                SendTo(playerId, message);
            }
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        #endregion
    }
}
