using System;
using System.Linq;
using System.Text.RegularExpressions;
using CommonLib;
using Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The wars and live games jobs, run from the program's start; the other player is a SocketPlayer.</summary>
    public class GameTests : JobTests
    {
        public GameTests(GameServerFixture server) : base(server)
        {
        }

        [Fact]
        public void CreateWarInTheGroupThatAMemberAcceptsOpensBothBoards()
        {
            // The using block closes Bob's socket even when an assertion fails. The server fixture
            // is shared by every test of the class, so a socket left open would still be logged in
            // for the next test.
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                StartInLobbyWithChatGroups("&u=alice@example.com&p=alice123");
                JObject link = CreateWarAgainstBob(bob, inGroup: true);
                // CreateWar makes its one vs one wars with gameType 1. A duration of 600000 ms is
                // 10 × 60 × 1000, the "10 mins" picked from the list.
                Assert.Equal(1, (int)link["gameTemplate"]["gameType"]);
                Assert.Equal(1, (long)link["selectedGroupList"][0]);
                Assert.Equal(1, (long)link["teamAPlayers"][0]["playerId"]);
                Assert.Equal(600000, (long)link["gameTemplate"]["duration"]);

                // Received runs the program's frames while it waits, so Alice's client keeps
                // processing messages meanwhile.
                JObject start = Received(bob, 1400001);
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Shows("playerName [Text: \"Bob Student\"]")));
                Assert.Equal((long)start["boardId"], GameTableController.Instance.BoardID);
                // Bob joined with joinTeamA false and is not white. Alice therefore has the first
                // move, which the other tests rely on when they wait for her clock.
                Assert.False(bob.WaitFor(1400002)["isMyColorWhite"].Value<bool>());

                // Bob resigns: the game ends for both
                bob.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = start["boardId"], ["requestType"] = 2 });
                Assert.True(RunUntil(() => Object.FindObjectOfType<WinnerPopup>() != null));
            }
        }

        [Fact]
        public void PlayWarMovesChatDrawDeclinedAndResignBackToLobby()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                StartInLobbyWithChatGroups("&u=alice@example.com&p=alice123");
                CreateWarAgainstBob(bob);
                // Messages stay in Bob's queue after they are read. These lookups match this game
                // only because CreateWarAgainstBob drained the queue before the war was created.
                long boardId = (long)Received(bob, 1400001)["boardId"];
                // Bob plays black, so blackTeamId is the teamId he must send with his moves.
                long bobTeam = (long)Received(bob, 1400003)["blackTeamId"];
                // MoveOnBoard needs it to be Alice's turn, which the test takes to be when her
                // clock is running.
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Board.Instance.IsMyTimerRunning));

                // an illegal move is refused by the client: nothing reaches the server
                MoveOnBoard("e2e5");
                MoveOnBoard("e2e4");
                // Received returns the first move Bob got. Getting e2e4 here also shows that the
                // refused e2e5 sent nothing.
                Assert.Equal("e2e4", (string)Received(bob, 1400007)["moveName"]);
                bob.Send(new JObject { ["messageId"] = 1400006, ["boardId"] = boardId, ["teamId"] = bobTeam, ["moveName"] = "e7e5" });
                // Waiting for Alice's clock as well as the pawn on e5 makes sure the reply was
                // fully applied before the notation is read.
                Assert.True(RunUntil(() => SquareNamed("e5").CurrentPawn != null && Board.Instance.IsMyTimerRunning));
                Assert.Contains("notationText [Text: \"1. e4 e5  \"]", Host.Program.Show());
                // Server.Received holds the server's logged lines, so this checks the refused move
                // never reached the server at all.
                Assert.DoesNotContain(Server.Received.ToArray(), line => line.Contains("\"moveName\":\"e2e5\""));

                Do("click GameBottomBar.OnChatClick");
                Do("type GameChattingPanel.chatInput Good luck");
                Do("click GameChattingPanel.OnSendClick");
                Assert.Equal("Good luck", (string)Received(bob, 1400014)["chatMessage"]);

                Do("click GameBottomBar.OnDrawClick");
                Do("click ConfirmationPopup.OnYesClick");
                // The draw offer goes to Bob with requestType 1. A resignation uses requestType 2.
                Assert.Equal(1, (int)Received(bob, 1400008)["requestType"]);
                bob.Send(new JObject { ["messageId"] = 1400009, ["boardId"] = boardId, ["teamId"] = bobTeam, ["acceptType"] = false });
                Assert.True(RunUntil(() => Shows("Your opponent rejected the draw offer.")));
                // The draw offer was already used during this move, so the client must refuse a
                // second one without asking.
                Do("click GameBottomBar.OnDrawClick");
                Assert.True(RunUntil(() => Shows("Only 1 draw request is allowed per move.")));

                Do("click GameBottomBar.OnResignClick");
                Do("click ConfirmationPopup.OnYesClick");
                JObject end = Received(bob, 1400017);
                // When Alice resigns, the winner is Bob's team id, not his player id.
                Assert.Equal(bobTeam, (long)end["winnerId"]);
                Assert.True(RunUntil(() => Object.FindObjectOfType<LosePopup>() != null));
                Do("click GameTableController.OnExitClick");
                Assert.True(RunUntil(InLobby));
            }
        }

        [Fact]
        public void ComputerRepliesToEachMove()
        {
            StartInLobbyWithChatGroups("&u=carol@example.com&p=carol123");
            Do("click PlayerButtons.OnCreateWarButtonClick");
            Assert.True(RunUntil(() => Shows("Choose Opponents")));
            Do("click OpponentsSelectionPanel.FightAComputerClicked");
            // Rows can hold either a group or a player, so ChatGroup is null-checked before the
            // computer level's name is compared.
            Object.FindObjectsOfType<GroupSelectionRow>().First(r => r.ChatGroup != null && r.ChatGroup.groupName == "Level - 1").OnRowClick();
            Assert.True(RunUntil(() => Shows("rightText [Text: \"Level - 1\"]")));
            Do("click CreateWarPopUp.OnPlayButtonClicked");
            Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Board.Instance.IsMyTimerRunning));

            // the computer's reply shows in the notation after the player's move, and it is the player's turn again
            MoveOnBoard("e2e4");
            // The computer's reply cannot be known in advance. The pattern accepts any move
            // starting with a file, a piece letter or O for castling, and requires the space after
            // it. For example, "1. e4 Nf6 " matches.
            Assert.True(RunUntil(() => Regex.IsMatch(Host.Program.Show(), "notationText \\[Text: \"1\\. e4 [a-hKQRBNO]\\S+ ") && Board.Instance.IsMyTimerRunning));
            MoveOnBoard("d2d4");
            Assert.True(RunUntil(() => Regex.IsMatch(Host.Program.Show(), "2\\. d4 [a-hKQRBNO]\\S+ ") && Board.Instance.IsMyTimerRunning));
            Do("click GameBottomBar.OnResignClick");
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<LosePopup>() != null));
        }

        [Fact]
        public void MyWarsRunningCompletedWatchCancelAndWithdraw()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            using (SocketPlayer carol = new SocketPlayer(Server.Port, "carol@example.com", "carol123"))
            {
                // a daily war with Bob runs on while Alice is in the lobby: the running tab lists it
                StartInLobbyWithChatGroups("&u=alice@example.com&p=alice123");
                // A daily war (1 Day) keeps running after Alice leaves its board, so it can appear
                // in the running tab.
                JObject daily = CreateWarAgainstBob(bob, true);
                long dailyBoard = (long)Received(bob, 1400001)["boardId"];
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null));
                Do("click GameTableController.OnExitClick");
                Assert.True(RunUntil(InLobby));
                Do("click PlayerButtons.OnWarZoneButtonClick");
                Assert.True(RunUntil(() => WarShown("Bob Student")));

                // Bob and Carol play a war of the academy's group: Alice watches it and sees Bob's move
                long boardId = WarBetween(bob, carol, 1);
                // The client's local store must hold the new war before the watch tab is opened;
                // otherwise the list may be built without it.
                Assert.True(RunUntil(() => SQLConnection.Instance.GetRunningWars().Any(w => w.runningBoardId == boardId)));
                Do("click WarZonePopup.SelectedWatchWar");
                Assert.True(RunUntil(() => WarShown("Carol Student")));
                // The row is picked by Carol's name because Alice's own daily war with Bob also
                // shows "Bob Student".
                Object.FindObjectsOfType<GameLinkPrefab>().First(w => w.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == "Carol Student")).OnWatchClick();
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && GameTableController.Instance.BoardID == boardId && Shows("playerName [Text: \"Carol Student\"]")));
                // The boardId filter keeps a message from the daily war from being taken for this
                // one. Bob created this war and plays white.
                long bobTeam = (long)bob.WaitFor(1400003, m => (long)m["boardId"] == boardId)["whiteTeamId"];
                bob.Send(new JObject { ["messageId"] = 1400006, ["boardId"] = boardId, ["teamId"] = bobTeam, ["moveName"] = "e2e4" });
                Assert.True(RunUntil(() => Shows("notationText [Text: \"1. e4")));
                Do("click GameTableController.OnExitClick");
                Assert.True(RunUntil(() => InLobby() && Object.FindObjectOfType<WarZonePopup>() != null));
                Assert.True(ServerPrinted(line => line.Contains("\"messageId\":1400023")));
                // Carol resigns the watched war so it does not stay running for later tests on the
                // shared server.
                carol.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = boardId, ["requestType"] = 2 });

                // Bob resigns the daily war: it is in Alice's completed tab, won
                bob.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = dailyBoard, ["requestType"] = 2 });
                Assert.True(RunUntil(() => SQLConnection.Instance.GetCompletedGames().Any(w => w.gameLinkId == (long)daily["gameLinkId"])));
                Do("click WarZonePopup.SelectedCompletedWar");
                // "1 - 0" is a win for white. Alice created the daily war and plays white, and Bob
                // resigned.
                Assert.True(RunUntil(() => WarShown("Bob Student") && Shows("resultText [Text: \"1 - 0\"]")));
                Do("click WarZonePopup.hidePopup");

                // Alice cancels a war she created that Bob has not accepted
                JObject open = CreateWarAgainstBob(bob, false, false);
                Assert.True(RunUntil(() => Object.FindObjectOfType<OpponentsSearchPopup>() != null));
                Do("click OpponentsSearchPopup.OnCancelButton");
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => Object.FindObjectOfType<OpponentsSearchPopup>() == null));
                // Bob is told of the cancelled link: the same gameLinkId, now with linkStatus 6.
                Received(bob, 1200001, m => m["gameLink"] != null && (long)m["gameLink"]["gameLinkId"] == (long)open["gameLinkId"] && (int)m["gameLink"]["linkStatus"] == 6);

                // Alice joins Bob's war against the academy's team, then withdraws before it starts
                JObject team = CreateWar(bob, 3, 1);
                Do("click PlayerButtons.OnWarZoneButtonClick");
                Do("click WarZonePopup.SelectedWarRequest");
                Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerJoinPanel>() != null));
                Do("click PlayerJoinPanel.OnJoinClick");
                Assert.True(RunUntil(() => Object.FindObjectOfType<OpponentsSearchPopup>() != null));
                Do("click OpponentsSearchPopup.OnWithdrawButton");
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => Object.FindObjectOfType<OpponentsSearchPopup>() == null));
                // Lines starting "-> " are the ones the server sent. The check depends on the
                // compact JSON putting success right after gameLinkId.
                Assert.True(ServerPrinted(line => line.StartsWith("-> ") && line.Contains("\"messageId\":1500013") && line.Contains("\"gameLinkId\":" + team["gameLinkId"] + ",\"success\":true")));
                bob.Send(new JObject { ["messageId"] = 1500010, ["gameLinkId"] = team["gameLinkId"] });
            }
        }

        [Fact]
        public void CompletedGameReplayShowsItsMoves()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                StartInLobbyWithChatGroups("&u=alice@example.com&p=alice123");
                JObject link = CreateWarAgainstBob(bob);
                long boardId = (long)Received(bob, 1400001)["boardId"];
                long bobTeam = (long)Received(bob, 1400003)["blackTeamId"];
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Board.Instance.IsMyTimerRunning));
                MoveOnBoard("d2d4");
                // The reply is sent only after Bob has Alice's move, so it arrives in turn.
                Received(bob, 1400007);
                bob.Send(new JObject { ["messageId"] = 1400006, ["boardId"] = boardId, ["teamId"] = bobTeam, ["moveName"] = "d7d5" });
                Assert.True(RunUntil(() => Board.Instance.IsMyTimerRunning && SquareNamed("d5").CurrentPawn != null));
                bob.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = boardId, ["requestType"] = 2 });
                Assert.True(RunUntil(() => Object.FindObjectOfType<WinnerPopup>() != null));
                Do("click GameTableController.OnExitClick");
                Assert.True(RunUntil(InLobby));

                Do("click PlayerButtons.OnWarZoneButtonClick");
                Do("click WarZonePopup.SelectedCompletedWar");
                Assert.True(RunUntil(() => WarShown("Bob Student")));
                // The link is picked by its id because earlier tests on the shared server also
                // leave completed games against Bob.
                Object.FindObjectsOfType<GameLinkPrefab>().First(w => w.GameLinkID == (long)link["gameLinkId"]).OnCompletedGameClick();
                // the game's moves in the replay's list, with the clocks
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && GameTableController.Instance.BoardID == boardId && Shows(">1. d4</link>") && Shows("1... d5")));
            }
        }

        [Fact]
        public void TeamGameSuggestionAndVotesDecideTheMoveTeamChatOnlyToTheTeam()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            using (SocketPlayer carol = new SocketPlayer(Server.Port, "carol@example.com", "carol123"))
            using (SocketPlayer dave = new SocketPlayer(Server.Port, "dave@example.com", "dave1234"))
            {
                // Bob against the academy's team: Alice (from the war requests), Carol and Dave join it
                StartInLobbyWithChatGroups("&u=alice@example.com&p=alice123");
                JObject link = CreateWar(bob, 3, 1);
                Do("click PlayerButtons.OnWarZoneButtonClick");
                Do("click WarZonePopup.SelectedWarRequest");
                Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerJoinPanel>() != null));
                Do("click PlayerJoinPanel.OnJoinClick");
                Assert.True(RunUntil(() => Object.FindObjectOfType<OpponentsSearchPopup>() != null));
                // Carol and Dave join the same side as Alice (joinTeamA false), making her team
                // three players.
                carol.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = link["gameLinkId"], ["joinTeamA"] = false });
                dave.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = link["gameLinkId"], ["joinTeamA"] = false });
                long boardId = (long)Received(bob, 1400001)["boardId"];
                JObject players = Received(carol, 1400003);
                // The team game view is ready once Alice's team id is the black team's. She plays
                // on black with Carol and Dave.
                Assert.True(RunUntil(() => Object.FindObjectOfType<TeamGameChat>() != null && GameTableController.Instance.MyTeamID == (long)players["blackTeamId"]));

                // team chat: Carol has it, Bob not
                Do("type TextEnter.chatInput Let us answer e5");
                Do("click TextEnter.OnSendButtonClick");
                // The chatType 6 filter separates the team chat from the other chat messages Carol
                // receives.
                Assert.Equal("Let us answer e5", (string)Received(carol, 1400014, m => (int)m["chatType"] == 6)["chatMessage"]);

                // Alice's move on the board is recorded and posted as the team's suggestion; Carol's vote makes it the move (2 of 3)
                bob.Send(new JObject { ["messageId"] = 1400006, ["boardId"] = boardId, ["teamId"] = players["whiteTeamId"], ["moveName"] = "e2e4" });
                // Alice's board move is made only after white's opening move has arrived.
                Assert.True(RunUntil(() => SquareNamed("e4").CurrentPawn != null && Shows("notationText [Text: \"1. e4")));
                // In a team game the board move goes to the move recorder as a suggestion, not to
                // the server as a move.
                MoveOnBoard("e7e5");
                Assert.True(RunUntil(() => Object.FindObjectOfType<MoveRecorder>() != null));
                Do("click MoveRecorder.OnPostClick");
                JObject suggestion = Received(carol, 1400014, m => (int)m["chatType"] == 1);
                Assert.Equal("e7e5", (string)suggestion["moveNames"]);
                // The opposing team must receive neither the suggestion nor message 1400010.
                Assert.DoesNotContain(bob.Received, m => (int)m["messageId"] == 1400014 || (int)m["messageId"] == 1400010);
                // Alice's own suggestion plus Carol's vote make 2 of the 3 players, enough to make
                // it the move.
                carol.Send(new JObject { ["messageId"] = 1400015, ["boardId"] = boardId, ["chatId"] = suggestion["chatId"], ["vote"] = true });
                // The filter skips the e2e4 message Bob may also receive for his own move.
                Assert.Equal("e7e5", (string)Received(bob, 1400007, m => (string)m["moveName"] != "e2e4")["moveName"]);
                Assert.True(RunUntil(() => Shows("notationText [Text: \"1. e4 e5") && SquareNamed("e5").CurrentPawn != null));
                Assert.DoesNotContain(bob.Received, m => (int)m["messageId"] == 1400014 || (int)m["messageId"] == 1400016);

                bob.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = boardId, ["requestType"] = 2 });
                Assert.True(RunUntil(() => Object.FindObjectOfType<WinnerPopup>() != null));
            }
        }

        [Fact]
        public void LoginWhileInGameRejoinsItsBoard()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                StartInLobbyWithChatGroups("&u=alice@example.com&p=alice123");
                CreateWarAgainstBob(bob);
                long boardId = (long)Received(bob, 1400001)["boardId"];
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Board.Instance.IsMyTimerRunning));
                MoveOnBoard("e2e4");
                Received(bob, 1400007);

                // the program starts anew and logs in: it joins the game again, the board as it stands
                Start("&u=alice@example.com&p=alice123");
                // Start, unlike StartInLobby, keeps the data folder and does not wait for the
                // lobby, so the client must rejoin the board by itself.
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && GameTableController.Instance.BoardID == boardId
                    && Shows("notationText [Text: \"1. e4") && SquareNamed("e4").CurrentPawn != null));
                // The rejoin request carries this board and Alice's playerId 1, the same id the
                // link listed for team A.
                Assert.True(ServerPrinted(line => line.StartsWith("<- ") && line.Contains("\"boardId\":" + boardId + ",\"playerId\":1,") && line.Contains("\"messageId\":1400018")));
                // The empty e2 square shows the board was rebuilt with the game's moves, not set
                // up anew.
                Assert.Null(SquareNamed("e2").CurrentPawn);
                bob.Send(new JObject { ["messageId"] = 1400008, ["boardId"] = boardId, ["requestType"] = 2 });
                Assert.True(RunUntil(() => Object.FindObjectOfType<WinnerPopup>() != null));
            }
        }

        /// <summary>A war of that game type that the player creates for the group (10 mins): its link.</summary>
        private static JObject CreateWar(SocketPlayer creator, int gameType, long groupId)
        {
            // WaitFor never removes messages. The queue is drained so that the template and link
            // matched below belong to this war.
            while (creator.Received.TryDequeue(out _))
            {
            }
            creator.Send(new JObject
            {
                ["messageId"] = 1500005,
                ["gameTemplate"] = new JObject { ["gameType"] = gameType, ["duration"] = 600000, ["incrementTime"] = 0, ["gameVariation"] = 1, ["gameSubVariation"] = 2, ["computerLevel"] = 0 },
                ["institutionId"] = 1,
                ["colorPreference"] = 0,
            });
            creator.Send(new JObject { ["messageId"] = 1200019, ["templateId"] = creator.WaitFor(1500006)["templateId"], ["groupIds"] = new JArray(groupId) });
            // Messages of this id can arrive without a gameLink, so those are skipped.
            return (JObject)creator.WaitFor(1200001, m => m["gameLink"] != null)["gameLink"];
        }

        /// <summary>A 1 vs 1 war that the first player creates for the group and the second accepts: its board.</summary>
        private static long WarBetween(SocketPlayer creator, SocketPlayer joiner, long groupId)
        {
            JObject link = CreateWar(creator, 1, groupId);
            // The queue is drained so the board id returned is this war's, not one from an earlier
            // game.
            while (joiner.Received.TryDequeue(out _))
            {
            }
            joiner.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = link["gameLinkId"], ["joinTeamA"] = false });
            return (long)joiner.WaitFor(1400001)["boardId"];
        }

        /// <summary>The war zone lists a war whose players' names include that one.</summary>
        private static bool WarShown(string name)
        {
            return Object.FindObjectsOfType<GameLinkPrefab>().Any(w => w.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == name));
        }

        private static Square SquareNamed(string name)
        {
            return Object.FindObjectsOfType<Square>().First(s => s.SquareName == name);
        }

        /// <summary>The player's hand: the piece on the first square (again if that unselected it), then the second square.</summary>
        private static void MoveOnBoard(string move)
        {
            SinglePawn pawn = SquareNamed(move.Substring(0, 2)).CurrentPawn;
            pawn.MouseDown();
            // If the piece was already selected, the first press unselects it, so it is pressed
            // again.
            if (Board.Instance.SelectedPawn != pawn)
            {
                pawn.MouseDown();
            }
            SquareNamed(move.Substring(2, 2)).PointerClick();
            // Runs frames for one second; the condition never holds, and the false result is
            // ignored on purpose.
            RunUntil(() => false, 1);
        }

        /// <summary>The first message of that id (passing the test) that the other player received, the program running meanwhile.</summary>
        private static JObject Received(SocketPlayer player, int messageId, Func<JObject, bool> test = null)
        {
            // The program's frames run while waiting, which WaitFor alone does not do. WaitFor
            // then returns that same first match at once.
            Assert.True(RunUntil(() => player.Received.Any(m => (int)m["messageId"] == messageId && (test == null || test(m)))), "no message " + messageId);
            return player.WaitFor(messageId, test);
        }

        /// <summary>The program started anew, the player logged in at once, in the lobby with the chat groups.</summary>
        private void StartInLobbyWithChatGroups(string launchData)
        {
            StartInLobby(launchData);
            // War creation lists the chat groups, so it waits until the local store has them.
            Assert.True(RunUntil(() => SQLConnection.Instance.GetDefaultChatGroup() != null));
        }

        /// <summary>Alice (the program, in the lobby) challenges Bob from Create War (or, one vs one, the academy's group
        /// that he is in); Bob accepts the war link he receives.</summary>
        private JObject CreateWarAgainstBob(SocketPlayer bob, bool daily = false, bool accept = true, bool inGroup = false)
        {
            Do("click PlayerButtons.OnCreateWarButtonClick");
            // the opponent is chosen the first time the popup opens; it keeps the choice after
            Assert.True(RunUntil(() => Shows("Choose Opponents") || Shows("rightText [Text: \"Bob Student\"]")));
            if (inGroup)
            {
                // Choosing the group row makes this a war for the group, not a challenge to Bob
                // himself.
                Object.FindObjectsOfType<GroupSelectionRow>().First(r => r.ChatGroup != null && r.ChatGroup.groupName == "ChessEra Academy").OnRowClick();
            }
            else if (Shows("Choose Opponents"))
            {
                Do("click OpponentsSelectionPanel.FightAFriendClicked");
                Object.FindObjectsOfType<GroupSelectionRow>().First(r => r.Player != null && r.Player.name == "Bob Student").OnRowClick();
            }
            // Waits until the chosen opponent is shown and the opponents list has closed, before
            // the time control is picked.
            Assert.True(RunUntil(() => Shows(inGroup ? "rightText [Text: \"ChessEra Academy\"]" : "rightText [Text: \"Bob Student\"]") && !Shows("Choose Opponents")));
            // Live Chess, 10 mins; or Daily Chess, 1 Day
            Do(daily ? "click scrollItem(Clone)[0].OnItemSelect" : "click scrollItem(Clone)[1].OnItemSelect");
            Do(daily ? "click scrollItem(Clone)[14].OnItemSelect" : "click scrollItem(Clone)[7].OnItemSelect");
            Assert.True(RunUntil(() => Shows(daily ? "of Time 1 Day\"]" : "of Time 10 mins\"]")));
            // The queue is drained so the link matched below is the one this click creates.
            while (bob.Received.TryDequeue(out _))
            {
            }
            Do("click CreateWarPopUp.OnPlayButtonClicked");

            // The chatType 9 filter picks the war link out of the other messages of that id Bob
            // receives.
            JObject link = (JObject)Received(bob, 1200001, m => (int)m["chatType"] == 9)["gameLink"];
            if (accept)
            {
                // Bob joins with joinTeamA false, which puts him on the side that is not white.
                bob.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = link["gameLinkId"], ["joinTeamA"] = false });
            }
            return link;
        }
    }
}
