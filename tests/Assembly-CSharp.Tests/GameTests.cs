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
        public void CreateWarAgainstFriendWhoAcceptsOpensBothBoards()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                JObject link = CreateWarAgainstBob(bob);
                Assert.Equal(1, (long)link["teamAPlayers"][0]["playerId"]);
                Assert.Equal(600000, (long)link["gameTemplate"]["duration"]);

                JObject start = Received(bob, 1400001);
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Shows("playerName [Text: \"Bob Student\"]")));
                Assert.Equal((long)start["boardId"], GameTableController.Instance.BoardID);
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
                CreateWarAgainstBob(bob);
                long boardId = (long)Received(bob, 1400001)["boardId"];
                long bobTeam = (long)Received(bob, 1400003)["blackTeamId"];
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Board.Instance.IsMyTimerRunning));

                // an illegal move is refused by the client: nothing reaches the server
                MoveOnBoard("e2e5");
                MoveOnBoard("e2e4");
                Assert.Equal("e2e4", (string)Received(bob, 1400007)["moveName"]);
                bob.Send(new JObject { ["messageId"] = 1400006, ["boardId"] = boardId, ["teamId"] = bobTeam, ["moveName"] = "e7e5" });
                Assert.True(RunUntil(() => SquareNamed("e5").CurrentPawn != null && Board.Instance.IsMyTimerRunning));
                Assert.Contains("notationText [Text: \"1. e4 e5  \"]", Host.Program.Show());
                Assert.DoesNotContain(Server.Received.ToArray(), line => line.Contains("\"moveName\":\"e2e5\""));

                Do("click GameBottomBar.OnChatClick");
                Do("type GameChattingPanel.chatInput Good luck");
                Do("click GameChattingPanel.OnSendClick");
                Assert.Equal("Good luck", (string)Received(bob, 1400014)["chatMessage"]);

                Do("click GameBottomBar.OnDrawClick");
                Do("click ConfirmationPopup.OnYesClick");
                Assert.Equal(1, (int)Received(bob, 1400008)["requestType"]);
                bob.Send(new JObject { ["messageId"] = 1400009, ["boardId"] = boardId, ["teamId"] = bobTeam, ["acceptType"] = false });
                Assert.True(RunUntil(() => Shows("Your opponent rejected the draw offer.")));
                Do("click GameBottomBar.OnDrawClick");
                Assert.True(RunUntil(() => Shows("Only 1 draw request is allowed per move.")));

                Do("click GameBottomBar.OnResignClick");
                Do("click ConfirmationPopup.OnYesClick");
                JObject end = Received(bob, 1400017);
                Assert.Equal(bobTeam, (long)end["winnerId"]);
                Assert.True(RunUntil(() => Object.FindObjectOfType<LosePopup>() != null));
                Do("click GameTableController.OnExitClick");
                Assert.True(RunUntil(InLobby));
            }
        }

        [Fact]
        public void ComputerRepliesToEachMove()
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=carol@example.com&p=carol123");
            Assert.True(RunUntil(InLobby));
            Do("click PlayerButtons.OnCreateWarButtonClick");
            Assert.True(RunUntil(() => Shows("Choose Opponents")));
            Do("click OpponentsSelectionPanel.FightAComputerClicked");
            Object.FindObjectsOfType<GroupSelectionRow>().First(r => r.ChatGroup != null && r.ChatGroup.groupName == "Level - 1").OnRowClick();
            Assert.True(RunUntil(() => Shows("rightText [Text: \"Level - 1\"]")));
            Do("click CreateWarPopUp.OnPlayButtonClicked");
            Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Board.Instance.IsMyTimerRunning));

            // the computer's reply shows in the notation after the player's move, and it is the player's turn again
            MoveOnBoard("e2e4");
            Assert.True(RunUntil(() => Regex.IsMatch(Host.Program.Show(), "notationText \\[Text: \"1\\. e4 [a-hKQRBNO]\\S+ ") && Board.Instance.IsMyTimerRunning));
            MoveOnBoard("d2d4");
            Assert.True(RunUntil(() => Regex.IsMatch(Host.Program.Show(), "2\\. d4 [a-hKQRBNO]\\S+ ") && Board.Instance.IsMyTimerRunning));
            Do("click GameBottomBar.OnResignClick");
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<LosePopup>() != null));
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
            if (Board.Instance.SelectedPawn != pawn)
            {
                pawn.MouseDown();
            }
            SquareNamed(move.Substring(2, 2)).PointerClick();
            RunUntil(() => false, 1);
        }

        /// <summary>The first message of that id (passing the test) that the other player received, the program running meanwhile.</summary>
        private static JObject Received(SocketPlayer player, int messageId, Func<JObject, bool> test = null)
        {
            Assert.True(RunUntil(() => player.Received.Any(m => (int)m["messageId"] == messageId && (test == null || test(m)))), "no message " + messageId);
            return player.WaitFor(messageId, test);
        }

        /// <summary>Alice (the program) challenges Bob from the lobby's Create War; Bob accepts the war link he receives.</summary>
        private JObject CreateWarAgainstBob(SocketPlayer bob)
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(InLobby));
            Assert.True(RunUntil(() => SQLConnection.Instance.GetDefaultChatGroup() != null));
            Do("click PlayerButtons.OnCreateWarButtonClick");
            Assert.True(RunUntil(() => Shows("Choose Opponents")));
            Do("click OpponentsSelectionPanel.FightAFriendClicked");
            Do("click GroupSelectionRow.OnRowClick");
            Assert.True(RunUntil(() => Shows("rightText [Text: \"Bob Student\"]")));
            // Live Chess, 10 mins
            Do("click scrollItem(Clone)[1].OnItemSelect");
            Do("click scrollItem(Clone)[7].OnItemSelect");
            Assert.True(RunUntil(() => Shows("of Time 10 mins\"]")));
            Do("click CreateWarPopUp.OnPlayButtonClicked");

            JObject link = (JObject)Received(bob, 1200001, m => (int)m["chatType"] == 9)["gameLink"];
            bob.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = link["gameLinkId"], ["joinTeamA"] = false });
            return link;
        }
    }
}
