/*
 * Drives the program's tournament screens from a fresh start: each test logs in through
 * OpenTournaments, presses the tournament button, then clicks, types and waits on the text dump
 * from Host.Program.Show. OpenRunningTournament lands an account that joined only the running
 * tournament straight in its lobby, and OpenClubRapid opens another account's tournament from the
 * list. Where a test needs the other side of a message, such as a time slot request or a game
 * result, a SocketPlayer plays it and is opened before the action whose message it must receive.
 * UtilsLayer.DialogPath and the environment variable that tests change are restored in finally
 * blocks.
 */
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
            // Each call restarts the program with its own fresh data folder, so a test can switch
            // accounts by calling it again.
            TestSetup.UseFreshDataFolder();
            Start(login);
            Assert.True(RunUntil(InLobby));
            Do("click PlayerButtons.OnTournamentButtonClick");
        }

        private void OpenRunningTournament()
        {
            OpenTournaments("&u=alice@example.com&p=alice123");
            // The lobby is reached without picking from the list; both the account's own table
            // number 1 and a table number 2 must show.
            Assert.True(RunUntil(() => Object.FindObjectOfType<TournamentLobbyController>() != null && Shows("Your Table Number : 1") && Shows("Table Number : 2")));
        }

        // Bob joined the running Winter Open and the Club Rapid, in its first round: the list, then the Club Rapid's lobby
        private void OpenClubRapid()
        {
            OpenTournaments("&u=bob@example.com&p=bob12345");
            Assert.True(RunUntil(() => Shows("ChessEra Club Rapid")));
            // This account sees the list first, so the item at index 1 of the running holder is
            // clicked to reach its lobby.
            Do("click evteFenRunningHolder/TournamentItemView(Clone)[1].OnTournamentItemClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<TournamentLobbyController>() != null && Shows("Your Table Number : 1")));
        }

        // the leaderboard row of that player, as its button would
        private static void ViewProfile(string name)
        {
            // Enumerable.First throws when no RankRow has that name, so a missing row fails the
            // test right here.
            System.Linq.Enumerable.First(Object.FindObjectsOfType<RankRow>(), r => r.PlayerName == name).OnViewProfile();
        }

        [Fact]
        public void TournamentButtonListsTournamentsOrOpensTheOneRunningJoined()
        {
            // Carol joined the running and the upcoming one: the list, the upcoming ones first, and the others
            OpenTournaments("&u=carol@example.com&p=carol123");
            // The list opens on the upcoming tournaments; the running and then the completed tab
            // are switched to in turn.
            Assert.True(RunUntil(() => Shows("ChessEra Spring Blitz")));
            Do("click TournamentListPopup.SelectedRunning");
            Assert.True(RunUntil(() => Shows("ChessEra Winter Open")));
            Do("click TournamentListPopup.SelectedCompleted");
            Assert.True(RunUntil(() => Shows("ChessEra Autumn Classic") && Shows("Check Results")));
            // The completed tab, now on screen, must not show the empty-list text.
            Assert.DoesNotContain("No Tournament", Host.Program.Show());

            // Alice joined only the running one: its lobby at once
            OpenRunningTournament();
            // The same test ends in the running tournament's lobby, which shows that tournament's
            // name.
            Assert.Contains("ChessEra Winter Open", Host.Program.Show());
        }

        [Fact]
        public void LobbyShowsTournamentRulesPrizesLeaderboardAndSearchFiltersThem()
        {
            OpenRunningTournament();
            string screen = Host.Program.Show();
            // The lobby shows round 2 of 3, the 10m | 5s time control, the prize with a thousands
            // separator and the leaderboard's names.
            Assert.Contains("Current Round : 2", screen);
            Assert.Contains("roundsInfo [TextMeshProUGUI: \"2 / 3\"]", screen);
            Assert.Contains("gameTime [TextMeshProUGUI: \"10m | 5s\"]", screen);
            Assert.Contains("cashPrize [Text: \"3,000 + \"]", screen);
            Assert.Contains("nameText [Text: \"Carol Student\"]", screen);

            Do("click InfoIcon.OnInfoButtonClick");
            Assert.True(RunUntil(() => Shows("Duration of each game is 10mins | 5secs.")));
            Do("click TournamentRulesPopup.hidePopup");

            // A fixed run follows each search rather than a wait, because the checks include names
            // that must vanish, and a wait could pass before the filter had been applied.
            Do("type TournamentInfoView.searchInput bob");
            RunUntil(() => false, 1);
            screen = Host.Program.Show();
            Assert.Contains("nameText [Text: \"Bob Student\"]", screen);
            Assert.DoesNotContain("Carol Student", screen);
            Do("type TournamentInfoView.searchInput zzz");
            RunUntil(() => false, 1);
            // Nothing matches, so every row is gone and no "Student" name remains.
            Assert.DoesNotContain("Student", Host.Program.Show());
        }

        [Fact]
        public void PairingsShowCurrentRoundWithByeAndEarlierRounds()
        {
            OpenRunningTournament();
            string screen = Host.Program.Show();
            // The pairing view opens on the current round, 2.
            Assert.Contains("roundNumberText [Text: \"Round : 2\"]", screen);
            Assert.Contains("Bob Student\"]", screen);

            Do("click MenuBar.OnMenuButtonClick");
            Assert.True(RunUntil(() => Shows("Previous Rounds")));
            Do("click MenuPopUp.OnMyWarsClick");
            // Earlier rounds open from the menu's Previous Rounds entry through OnMyWarsClick;
            // round 1 shows a "0  -  1" result and a bye.
            Assert.True(RunUntil(() => Shows("roundText [Text: \"Round - 1\"]") && Shows("resultText [Text: \"0  -  1\"]") && Shows("teamBBye")));
        }

        [Fact]
        public void TimeSlotChangeGoesToOpponentWhoseAnswerTheAskerSees()
        {
            OpenRunningTournament();
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                // Alice asks for 10:00 instead of 12:00; Bob declines
                Do("click PairingLink.OnTimeChangeClick");
                // Requesting with no slot chosen only shows a message; choosing the left slot then
                // sends the request.
                Assert.True(RunUntil(() => Shows("Choose 2 feasible time slots")));
                Do("click TimeslotChangeRequestPopup.OnRequestTimeSelect");
                Assert.True(RunUntil(() => Shows("Please select time slots to request.")));
                Do("click InformationPopup.hidePopup");
                Do("click leftTimeSlot.OnTimeSlotSelect");
                Do("click TimeslotChangeRequestPopup.OnRequestTimeSelect");
                // The left slot is index 0, the single entry the opponent's socket receives in
                // requestedSlotList of message 1600019.
                JObject request = bob.WaitFor(1600019);
                Assert.Equal(new JArray(0), request["requestedSlotList"]);
                Assert.True(RunUntil(() => Shows("requestedTimeSlotText [Text: \"10:00 AM\"]")));
                // The opponent's 1600020 answer names slot 0 with accept false, so the asker sees
                // the rejection and keeps the 12:00 PM start.
                bob.Send(new JObject { ["messageId"] = 1600020, ["tID"] = 1, ["tableNumber"] = 1, ["currentRound"] = 2, ["categoryID"] = 1,
                    ["selectedSlot"] = 0, ["respondedPlayerID"] = bob.PlayerId, ["accept"] = false });
                Assert.True(RunUntil(() => Shows("Open - Change Rejected") && Shows("Your game starts at\n12:00 PM")));
                Do("click InformationPopup.hidePopup");

                // Bob asks for 10:00; Alice accepts
                bob.Send(new JObject { ["messageId"] = 1600019, ["tID"] = 1, ["tableNumber"] = 1, ["currentRound"] = 2, ["categoryID"] = 1,
                    ["requestedSlotList"] = new JArray(0), ["requestedPlayerID"] = bob.PlayerId });
                // The opponent sends the same 1600019 message the other way, which opens the
                // response popup on this side.
                Assert.True(RunUntil(() => Shows("Open - Time Change Request")));
                Do("click TimeslotChangeResponsePopup.OnAcceptTimeSlot");
                // Accepting sends 1600020 back with accept true and slot 0, and the current slot
                // becomes 10:00 AM with no 12:00 PM left.
                JObject answer = bob.WaitFor(1600020);
                Assert.True((bool)answer["accept"]);
                Assert.Equal(0, (int)answer["selectedSlot"]);
                Assert.True(RunUntil(() => Shows("currentTimeSlotText [Text: \"10:00 AM\"]") && !Shows("12:00 PM")));
            }

            // the Club Rapid's other table takes the slots after Bob's: none is offered
            OpenClubRapid();
            // In this tournament the popup opens without any leftTimeSlot, and requesting then
            // reports that no slots exist.
            Do("click PairingLink.OnTimeChangeClick");
            Assert.True(RunUntil(() => Shows("Choose 2 feasible time slots")));
            Assert.DoesNotContain("leftTimeSlot", Host.Program.Show());
            Do("click TimeslotChangeRequestPopup.OnRequestTimeSelect");
            Assert.True(RunUntil(() => Shows("No Time Slots")));
        }

        [Fact]
        public void FirstRoundOfAJoinedTournamentOpensWithTheWishingVideo()
        {
            // With UNITY_VIDEO_LENGTH at 3 the wishing video's total reads 00:03; the finally
            // block clears it again.
            System.Environment.SetEnvironmentVariable("UNITY_VIDEO_LENGTH", "3");
            try
            {
                OpenClubRapid();
                // Opening this tournament's lobby brings up the wishing video first.
                Assert.True(RunUntil(() => Shows("WishingVideoPopup") && Shows("videoTotalTime [Text: \"00:03\"]")));
                // then, on the birthday the tournament names, the thank-you video
                Assert.True(RunUntil(() => Shows("wishCysafenButton") && !Shows("customVideo")));
                // Playing the thank-you video shows its holder, and the popup must then close by
                // itself.
                Do("click WishingVideoPopup.PlayThankYouVideo");
                Assert.True(RunUntil(() => Shows("videoHolder")));
                Assert.True(RunUntil(() => Object.FindObjectOfType<WishingVideoPopup>() == null));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("UNITY_VIDEO_LENGTH", null);
            }
        }

        [Fact]
        public void LeaderboardRowShowsThatPlayersRounds()
        {
            OpenRunningTournament();
            ViewProfile("Carol Student");
            Assert.True(RunUntil(() => Shows("headerText [Text: \"Carol Student\"]")
                && Shows("roundNumberText [Text: \"Round : 1\"]") && Shows("resultText [Text: \"0  -  1\"]")));
        }

        [Fact]
        public void ExportsAnotherPlayersGamesAndARoundsGamesIntoTheDialogsFile()
        {
            // A GUID in "N" form gives a new temp file name each run; UtilsLayer.DialogPath makes
            // the export write to that path, and the finally block clears it and deletes the file,
            // which File.Delete allows even if the file was never written.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tournament-" + System.Guid.NewGuid().ToString("N") + ".pgn");
            UtilsLayer.DialogPath = file;
            try
            {
                OpenRunningTournament();
                // Carol's games, asked for by Alice
                ViewProfile("Carol Student");
                Assert.True(RunUntil(() => Shows("headerText [Text: \"Carol Student\"]")));
                Do("click ProfileViewPopUp.OnDownloadAllGamesClick");
                Assert.True(RunUntil(() => Shows("Do you want to export all Carol Student's games to PGN?")));
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => Shows("PGN Exported successfully to\n" + file)));
                Assert.Contains("[White \"Carol Student\"]", System.IO.File.ReadAllText(file));
                // The server must also have printed a line starting with "<- " that holds
                // messageId 1500016 and playerId 3.
                Assert.True(ServerPrinted(line => line.StartsWith("<- ") && line.Contains("\"playerId\":3,") && line.Contains("\"messageId\":1500016")));
                Do("click InformationPopup.hidePopup");
                Do("click ProfileViewPopUp.hidePopup");

                // round 1's games into the same file: asked to overwrite it first
                Do("click MenuBar.OnMenuButtonClick");
                Assert.True(RunUntil(() => Shows("Previous Rounds")));
                Do("click MenuPopUp.OnMyWarsClick");
                Assert.True(RunUntil(() => Shows("roundText [Text: \"Round - 1\"]")));
                Do("click PairingPopup.OnDownloadGamesClick");
                Assert.True(RunUntil(() => Shows("Do you want to export all games of the Round 1 to PGN?")));
                // Emptying the file keeps it in place, so this export asks to overwrite it, and
                // the checks below can only match what this export writes.
                System.IO.File.WriteAllText(file, "");
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => Shows("Overwrite '")));
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => Shows("PGN Exported successfully to\n" + file)));
                string pgn = System.IO.File.ReadAllText(file);
                Assert.Contains("[Round \"1\"]", pgn);
                // The round's games carry the round number and their board id as tags.
                Assert.Contains("[BoardID \"70101\"]", pgn);

                // the move records it is made of: castling beside a lone black rook, and a rook taken on its corner
                Assert.StartsWith("4k2r/8/8/8/8/8/8/2KR3R w k ", ChessMoveUtils.GetFenList("4k2r/8/8/8/8/8/8/R3K2R w KQk - 0 1", "e1c1", false)[0]);
                // GetFenList's first entry is the position after the given move. From R3K2R, e1c1
                // gives 2KR3R and leaves only black's k right; a1a8 takes the rook on a8, giving
                // R3k2r with rights Kk, since each side loses the right of the rook that moved or
                // was taken.
                Assert.StartsWith("R3k2r/8/8/8/8/8/8/4K2R w Kk ", ChessMoveUtils.GetFenList("r3k2r/8/8/8/8/8/8/R3K2R w KQkq - 0 1", "a1a8", false)[0]);
            }
            finally
            {
                UtilsLayer.DialogPath = null;
                System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void CompletedTournamentShowsResultWinnersAndCertificate()
        {
            OpenTournaments("&u=carol@example.com&p=carol123");
            Assert.True(RunUntil(() => Shows("ChessEra Spring Blitz")));
            Do("click TournamentListPopup.SelectedCompleted");
            Assert.True(RunUntil(() => Shows("Check Results")));
            Do("click evteFenCompletedHolder/TournamentItemView(Clone).OnTournamentItemClick");
            // The completed tournament's result shows the second prize row and points 1 / 2 for
            // this account.
            Assert.True(RunUntil(() => Shows("secondPrizeRow") && Shows("pointsGained [Text: \"Points : 1 / 2\"]")));
            string screen = Host.Program.Show();
            Assert.Contains("playerName [Text: \"Alice Coach\"]", screen);
            Assert.Contains("cashPrize [Text: \"1,000 + \"]", screen);

            // The certificate repeats the player's name and score and shows the second place
            // trophy.
            Do("click TournamentInfoView.OnDownloadCertificateClick");
            Assert.True(RunUntil(() => Shows("tournamentCertificateHolder")));
            screen = Host.Program.Show();
            Assert.Contains("nameText [TextMeshProUGUI: \"Carol Student\"]", screen);
            Assert.Contains("score [TextMeshProUGUI: \": 1.5 / 2\"]", screen);
            Assert.Contains("secondTrophy", screen);
        }

        [Fact]
        public void WatchAllShowsTheRoundsGamesByState()
        {
            OpenRunningTournament();
            Do("click MenuBar.OnMenuButtonClick");
            Assert.True(RunUntil(() => Shows("Watch All")));
            Do("click MenuPopUp.OnFriendsClick");
            // Watch All opens on the running games, with a badge counting 1 scheduled game; the
            // scheduled tab then replaces the running list.
            Assert.True(RunUntil(() => Shows("runningViewList") && Shows("scheduledNotifText [Text: \"1\"]")));
            Do("click TournamentWatchAllPlayersPopup.SelectedScheduledTab");
            Assert.True(RunUntil(() => Shows("scheduledViewList") && !Shows("runningViewList") && Shows("roundNumberText [Text: \"Category : Open\"]")));
        }

        [Fact]
        public void RoundGameFromThePairingShowsTournamentAndItsResultUpdatesPairingAndLeaderboard()
        {
            OpenTournaments("&u=carol@example.com&p=carol123");
            Assert.True(RunUntil(() => Shows("ChessEra Spring Blitz")));
            Do("click TournamentListPopup.SelectedRunning");
            Assert.True(RunUntil(() => Shows("My Status")));
            Do("click evteFenRunningHolder/TournamentItemView(Clone).OnTournamentItemClick");
            Assert.True(RunUntil(() => Shows("Your Table Number : 2") && Shows("playButton")));
            Do("click pairingLink(Clone).OnPlayClick");
            // The game opens at a table whose number sits inside a color tag, with the
            // tournament's name on screen.
            Assert.True(RunUntil(() => Object.FindObjectOfType<GameTableController>() != null && Shows("Table No.\n<color=#F9DE77>2</color>")));
            Assert.Contains("ChessEra Winter Open", Host.Program.Show());

            // Carol resigns: her opponent wins, the tournament's players are told
            using (SocketPlayer alice = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                // The second account's socket is opened before the resign, so it is connected when
                // the update is sent; it must receive 1600031 with gameStatus 3 in the pairing
                // item.
                Do("click GameBottomBar.OnResignClick");
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => Object.FindObjectOfType<LosePopup>() != null));
                JObject update = alice.WaitFor(1600031);
                Assert.Equal(3, (int)update["pairing"]["pairingItem"]["gameStatus"]);
            }

            // back in the tournament lobby: the pairing's result, Carol last on the leaderboard
            Do("click GameTableController.OnExitClick");
            // Back in the lobby the pairing shows 0 - 1, and the dump's nesting puts rank 4 on the
            // line right above the resigned player's name, so the check ties the two together.
            Assert.True(RunUntil(() => Object.FindObjectOfType<TournamentLobbyController>() != null && Shows("resultText [Text: \"0  -  1\"]")
                && Shows("rankText [Text: \"4.\"]\n        nameText [Text: \"Carol Student\"]")));
        }
    }
}
