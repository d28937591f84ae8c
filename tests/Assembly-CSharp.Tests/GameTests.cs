using System;
using System.Linq;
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

                JObject start = Received(bob, 1400001);
                Assert.True(RunUntil(() => Object.FindObjectOfType<Board>() != null && Shows("playerName [Text: \"Bob Student\"]")));
                Assert.Equal((long)start["boardId"], GameTableController.Instance.BoardID);
                Assert.False(bob.WaitFor(1400002)["isMyColorWhite"].Value<bool>());
            }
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
            Do("click CreateWarPopUp.OnPlayButtonClicked");

            JObject link = (JObject)Received(bob, 1200001, m => (int)m["chatType"] == 9)["gameLink"];
            bob.Send(new JObject { ["messageId"] = 1500007, ["gameLinkId"] = link["gameLinkId"], ["joinTeamA"] = false });
            return link;
        }
    }
}
