using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The tournament jobs, run from the program's start with the server stand-in's tournaments.</summary>
    public class TournamentTests : JobTests
    {
        public TournamentTests(GameServerFixture server) : base(server)
        {
        }

        private void OpenTournaments(string login)
        {
            TestSetup.UseFreshDataFolder();
            Start(login);
            Assert.True(RunUntil(InLobby));
            Do("click PlayerButtons.OnTournamentButtonClick");
        }

        private void OpenRunningTournament()
        {
            OpenTournaments("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(() => Object.FindObjectOfType<TournamentLobbyController>() != null && Shows("Your Table Number : 1") && Shows("teamBBye")));
        }

        [Fact]
        public void TournamentButtonListsTournamentsOrOpensTheOneRunningJoined()
        {
            // Carol joined the running and the upcoming one: the list, the upcoming ones first, and the others
            OpenTournaments("&u=carol@example.com&p=carol123");
            Assert.True(RunUntil(() => Shows("ChessEra Spring Blitz")));
            Do("click TournamentListPopup.SelectedRunning");
            Assert.True(RunUntil(() => Shows("ChessEra Winter Open")));
            Do("click TournamentListPopup.SelectedCompleted");
            Assert.True(RunUntil(() => Shows("ChessEra Autumn Classic") && Shows("Check Results")));
            Assert.DoesNotContain("No Tournament", Host.Program.Show());

            // Alice joined only the running one: its lobby at once
            OpenRunningTournament();
            Assert.Contains("ChessEra Winter Open", Host.Program.Show());
        }

        [Fact]
        public void LobbyShowsTournamentRulesPrizesLeaderboardAndSearchFiltersThem()
        {
            OpenRunningTournament();
            string screen = Host.Program.Show();
            Assert.Contains("Current Round : 2", screen);
            Assert.Contains("roundsInfo [TextMeshProUGUI: \"2 / 3\"]", screen);
            Assert.Contains("gameTime [TextMeshProUGUI: \"10m | 5s\"]", screen);
            Assert.Contains("cashPrize [Text: \"3,000 + \"]", screen);
            Assert.Contains("nameText [Text: \"Carol Student\"]", screen);

            Do("click InfoIcon.OnInfoButtonClick");
            Assert.True(RunUntil(() => Shows("Duration of each game is 10mins | 5secs.")));
            Do("click TournamentRulesPopup.hidePopup");

            Do("type TournamentInfoView.searchInput bob");
            RunUntil(() => false, 1);
            screen = Host.Program.Show();
            Assert.Contains("nameText [Text: \"Bob Student\"]", screen);
            Assert.DoesNotContain("Carol Student", screen);
            Do("type TournamentInfoView.searchInput zzz");
            RunUntil(() => false, 1);
            Assert.DoesNotContain("Student", Host.Program.Show());
        }

        [Fact]
        public void PairingsShowCurrentRoundWithByeAndEarlierRounds()
        {
            OpenRunningTournament();
            string screen = Host.Program.Show();
            Assert.Contains("roundNumberText [Text: \"Round : 2\"]", screen);
            Assert.Contains("playerName [Text: \"3.Bob Student\"]", screen);
            Assert.Contains("teamBBye", screen);

            Do("click MenuBar.OnMenuButtonClick");
            Assert.True(RunUntil(() => Shows("Previous Rounds")));
            Do("click MenuPopUp.OnMyWarsClick");
            Assert.True(RunUntil(() => Shows("roundText [Text: \"Round - 1\"]") && Shows("resultText [Text: \"0  -  1\"]")));
        }

        [Fact]
        public void TimeSlotChangeGoesToOpponentWhoseAnswerTheAskerSees()
        {
            OpenRunningTournament();
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                // Alice asks for 10:00 instead of 12:00; Bob declines
                Do("click PairingLink.OnTimeChangeClick");
                Assert.True(RunUntil(() => Shows("Choose 2 feasible time slots")));
                Do("click TimeslotChangeRequestPopup.OnRequestTimeSelect");
                Assert.True(RunUntil(() => Shows("Please select time slots to request.")));
                Do("click InformationPopup.hidePopup");
                Do("click leftTimeSlot.OnTimeSlotSelect");
                Do("click TimeslotChangeRequestPopup.OnRequestTimeSelect");
                JObject request = bob.WaitFor(1600019);
                Assert.Equal(new JArray(0), request["requestedSlotList"]);
                bob.Send(new JObject { ["messageId"] = 1600020, ["tID"] = 1, ["tableNumber"] = 1, ["currentRound"] = 2, ["categoryID"] = 1,
                    ["selectedSlot"] = 0, ["respondedPlayerID"] = bob.PlayerId, ["accept"] = false });
                Assert.True(RunUntil(() => Shows("Open - Change Rejected") && Shows("Your game starts at\n12:00 PM")));
                Do("click InformationPopup.hidePopup");

                // Bob asks for 10:00; Alice accepts
                bob.Send(new JObject { ["messageId"] = 1600019, ["tID"] = 1, ["tableNumber"] = 1, ["currentRound"] = 2, ["categoryID"] = 1,
                    ["requestedSlotList"] = new JArray(0), ["requestedPlayerID"] = bob.PlayerId });
                Assert.True(RunUntil(() => Shows("Open - Time Change Request")));
                Do("click TimeslotChangeResponsePopup.OnAcceptTimeSlot");
                JObject answer = bob.WaitFor(1600020);
                Assert.True((bool)answer["accept"]);
                Assert.Equal(0, (int)answer["selectedSlot"]);
                Assert.True(RunUntil(() => Shows("currentTimeSlotText [Text: \"10:00 AM\"]") && !Shows("12:00 PM")));
            }
        }
    }
}
