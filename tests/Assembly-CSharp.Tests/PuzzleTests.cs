/*
 * Drives the whole client through puzzle and PGN jobs. Each test starts the program with a login
 * query string, fires named handlers and typed inputs through Do, and then polls the rendered
 * screen with RunUntil and Shows until the expected text appears. Other players are SocketPlayer
 * connections: they send JSON messages keyed by messageId and block in WaitFor until the server
 * relays a given message, so a post, pick or submit by one side can be checked on the other. Tests
 * that rely on saved state first call TestSetup.UseFreshDataFolder. The PGN tests point
 * UtilsLayer.DialogPath at a file they write and clear it in finally.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The puzzle and PGN jobs, run from the program's start with the game server stand-in.</summary>
    public class PuzzleTests : JobTests, System.IDisposable
    {
        /// <summary>
        /// The fixture's server goes to the base class, and the helpers below reach it through
        /// Server.Port when they open socket clients.
        /// </summary>
        public PuzzleTests(GameServerFixture server) : base(server)
        {
        }

        // the puzzles the client holds in memory go with the process, as a new start of the program has none
        public void Dispose()
        {
            // xUnit builds a new instance for each test and calls Dispose after it.
            // GameData.Instance outlives that instance, so without this reset a puzzle from one
            // test would still be listed in the next.
            GameData.Instance.PuzzleLinkList = new System.Collections.Generic.List<Messages.PuzzleLink>();
        }

        // a puzzle as the puzzle creator posts it
        private static JObject NewPuzzle(long groupId)
        {
            // The message the client sends when posting. It holds a mate-in-one position (white
            // rook a1, kings g1 and g8, black pawns f7 to h7) with one stored solution, a1a8
            // written Ra8#. It is addressed to the given group id only, with an empty player list.
            return new JObject
            {
                ["messageId"] = 1300012,
                ["puzzle"] = new JObject { ["institutionId"] = 1, ["difficulty"] = 2, ["isWhiteToPlay"] = true, ["result"] = 2, ["moveCount"] = 1, ["description"] = "",
                    ["fen"] = "6k1/5ppp/8/8/8/8/8/R5K1 w - - 0 1",
                    ["actualSolutions"] = new JArray(new JObject { ["moveNames"] = "a1a8", ["moveNotations"] = "Ra8#", ["variationName"] = "" }) },
                ["selectedGroupIds"] = new JArray(groupId),
                ["selectedPlayerIds"] = new JArray(),
            };
        }

        // the puzzle posted by its owner: its id
        private static long PostPuzzle(SocketPlayer owner, long groupId)
        {
            owner.Send(NewPuzzle(groupId));
            // The call waits for the reply with messageId 1300013 and reads the id the server
            // assigned from puzzleLink.puzzle.puzzleId, so callers can find the puzzle on screen
            // by that number.
            return (long)owner.WaitFor(1300013)["puzzleLink"]["puzzle"]["puzzleId"];
        }

        [Fact]
        public void CreatedPuzzleIsValidatedSolvedAndPostedToAGroup()
        {
            // A fresh program reaches the lobby logged in as the puzzle owner through the
            // query-string credentials.
            StartInLobby("&u=alice@example.com&p=alice123");
            Do("click LobbyBottomButtons.OnPuzzleButtonClick");
            Do("click PuzzlePopup.OnCreatePuzzleClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<UploadGamesMenuPopup>() != null && Object.FindObjectOfType<PuzzleCreator>() != null));
            Do("click UploadGamesMenuPopup.OnUploadFENClick");
            Do("click FenUploadPopup.OnUpdateClick");
            // Update with the FEN field still empty must be refused with this message, and the
            // popup is closed before a real position is typed.
            Assert.True(RunUntil(() => Shows("Please enter a valid FEN.")));
            Do("click InformationPopup.OnButtonClick");

            // Black to move, no black king: refused; then the black king placed by hand
            Do("type FenUploadPopup.inputField 3r4/8/8/8/8/8/5PPP/6K1 b - - 0 1");
            Do("click FenUploadPopup.OnUpdateClick");
            // The object count reached after loading is the signal that the board was rebuilt from
            // the typed FEN.
            Assert.True(RunUntil(() => Object.FindObjectsOfType<SinglePawn>().Length == 11));
            Do("click PuzzleCreator.OnSolveClick");
            // Solve is refused while black, the side to move, has no king. The king is then picked
            // from the pawn list and dropped on a square, and the posted FEN at the end shows it
            // on g8.
            Assert.True(RunUntil(() => Shows("A Puzzle should contain\na Black King")));
            Do("click InformationPopup.OnButtonClick");
            Do("click Board.OnPickPawnClick");
            Do("click SinglePawn(Clone)[5].MouseDown");
            Do("click SinglePawn(Clone)[5].MouseUp");
            Do("click Square(Clone)[62].PointerClick");
            // Mate, 1 Move, Easy
            Do("click scrollItem(Clone)[1].OnItemSelect");
            Do("click scrollItem(Clone)[4].OnItemSelect");
            Do("click scrollItem(Clone)[12].OnItemSelect");
            Assert.True(RunUntil(() => Shows("Black to Play and Mate in 1 Move with Easy Difficulty.")));
            Do("click PuzzleCreator.OnSolveClick");
            // Solve now succeeds and replaces the creator with a PuzzleSolver on the same
            // position.
            Assert.True(RunUntil(() => Object.FindObjectOfType<PuzzleSolver>() != null && Shows("Challenge Friends")));

            // The first piece in FEN order is the black rook on d8. Moving it with
            // Square(Clone)[3] gives the back-rank mate that the notation shows as 1. Rd1#.
            Do("click SinglePawn(Clone)[0].MouseDown");
            Do("click Square(Clone)[3].PointerClick");
            Assert.True(RunUntil(() => Shows("1. Rd1#")));
            // The variation is saved before Submit, which opens the participant selection listing
            // the owner's groups.
            Do("click PuzzleVariationPanel.OnSaveClick");
            Do("click PuzzleSolver.OnSubmitClick");
            Assert.True(RunUntil(() => Shows("groupName [Text: \"Batch A\"]")));
            Do("click PuzzleParticipantsSelectionPopup.OnPostPuzzleClick");
            // Posting with no group selected is refused. The group row is clicked only once the
            // recipient's socket is connected, and that socket then waits for the link.
            Assert.True(RunUntil(() => Shows("Please select at least one group.")));
            Do("click InformationPopup.OnButtonClick");
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                Do("click GroupSelectionRow[1].OnRowClick");
                Do("click PuzzleParticipantsSelectionPopup.OnPostPuzzleClick");
                JObject link = bob.WaitFor(1300003);
                // The FEN arrives as created, black king on g8 included, with three more fields
                // after the move counters. Status 1 is the value a newly received link carries
                // here.
                Assert.Equal("3r2k1/8/8/8/8/8/5PPP/6K1 b - - 0 1 - - -", (string)link["puzzle"]["fen"]);
                Assert.Equal(1, (int)link["status"]);
                // After posting, the client is back in the lobby and lists the new puzzle under
                // the id the recipient received.
                Assert.True(RunUntil(() => InLobby() && Shows("puzzleNumberText [Text: \"Puzzle : " + link["puzzle"]["puzzleId"] + "\"]")));
            }
        }

        [Fact]
        public void ListShowsOwnPuzzlesAndAPostedPuzzleArrivesAsRequestWithBadge()
        {
            StartInLobby("&u=alice@example.com&p=alice123");
            Do("click LobbyBottomButtons.OnPuzzleButtonClick");
            // In the owner's own list the button reads Discuss, whereas a recipient sees Solve on
            // the same kind of row below.
            Assert.True(RunUntil(() => Shows("puzzleNumberText [Text: \"Puzzle : 1\"]") && Shows("solveButtonText [Text: \"Discuss\"]")));

            // The program restarts as a member of group 1 while a socket, logged in as the owner,
            // posts to that group.
            Start("&u=carol@example.com&p=carol123");
            Assert.True(RunUntil(InLobby));
            using (SocketPlayer alice = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                long puzzleId = PostPuzzle(alice, 1);
                // the request opens the puzzle popup on its tab, with its badge
                Assert.True(RunUntil(() => Shows("Puzzle : " + puzzleId) && Shows("puzzleRequestsNotifText [Text: \"1\"]")));
                // The recipient's button reads Solve, and the second badge also counts the one
                // request.
                Assert.True(Shows("solveButtonText [Text: \"Solve\"]"));
                Assert.True(Shows("puzzleNotifText [Text: \"1\"]"));
            }
        }

        // the request's Solve (or Discuss) button in the puzzle popup
        private static void ClickPuzzle(long puzzleId)
        {
            // Every PuzzleLinkPrefab in the scene is checked, and each one with the matching id is
            // clicked. If none matches, nothing is clicked, and the test then fails on the next
            // RunUntil timing out.
            foreach (PuzzleLinkPrefab link in Object.FindObjectsOfType<PuzzleLinkPrefab>())
            {
                if (link.PuzzleID == puzzleId)
                {
                    link.OnButtonClick();
                }
            }
        }

        // the solver picks the puzzle (its saved variations come back)
        private static void PickPuzzle(SocketPlayer solver, long puzzleId)
        {
            // The reply 1300009 is awaited so the pick is settled before the solver submits
            // anything.
            solver.Send(new JObject { ["messageId"] = 1300008, ["puzzleId"] = puzzleId });
            solver.WaitFor(1300009);
        }

        // the solver submits the rook's mate as his variation
        private static void SubmitMate(SocketPlayer solver, long puzzleId)
        {
            // submitType 2 and the name V-1 are sent as they stand. No reply is awaited here, so
            // callers that need the submission settled wait for it themselves.
            solver.Send(new JObject { ["messageId"] = 1300010, ["puzzleId"] = puzzleId, ["submitType"] = 2,
                ["solutions"] = new JArray(new JObject { ["moveNames"] = "a1a8", ["moveNotations"] = "Ra8#", ["variationName"] = "V-1" }) });
        }

        // Alice's program started anew: the puzzle's button in her puzzle popup clicked
        private void OpenAlicesPuzzle(long puzzleId)
        {
            // A new Start replaces the state the test built through sockets, so the owner's view
            // is built from what the server holds.
            Start("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(InLobby));
            Do("click LobbyBottomButtons.OnPuzzleButtonClick");
            Assert.True(RunUntil(() => Shows("Puzzle : " + puzzleId)));
            ClickPuzzle(puzzleId);
        }

        [Fact]
        public void SolvedPuzzleIsCheckedMoveByMoveSubmittedAndKeptWhenCompleted()
        {
            // A fresh data folder leaves the completed-puzzle store empty at first, so the final
            // Contains proves that this test's puzzle was kept.
            TestSetup.UseFreshDataFolder();
            long puzzleId;
            using (SocketPlayer alice = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                // Posted to group 2, the group that the solver login belongs to. The owner's
                // socket stays connected so it can end the discussion later.
                puzzleId = PostPuzzle(alice, 2);
                Start("&u=bob@example.com&p=bob12345");
                Assert.True(RunUntil(() => Shows("Puzzle : " + puzzleId)));
                ClickPuzzle(puzzleId);
                // Six pieces is the posted position (black king, three pawns, rook, white king)
                // and signals that the board is ready.
                Assert.True(RunUntil(() => Object.FindObjectOfType<PuzzleSolver>() != null && Object.FindObjectsOfType<SinglePawn>().Length == 6));

                // pieces in FEN order: k p p p R K; a wrong king move, then the rook's mate
                Do("click SinglePawn(Clone)[5].MouseDown");
                // The white king's move is not the stored a1a8, so it is marked invalid. The
                // variation has to be removed, with confirmation, before the next try.
                Do("click Square(Clone)[7].PointerClick");
                Assert.True(RunUntil(() => Shows("invalidAnswer")));
                Do("click PuzzleVariationPanel.OnRemoveClick");
                Do("click ConfirmationPopup.OnYesClick");
                Do("click SinglePawn(Clone)[4].MouseDown");
                // The rook on Square(Clone)[56] matches the stored a1a8 and is shown as valid. The
                // earlier wrong attempt still counts against the score.
                Do("click Square(Clone)[56].PointerClick");
                Assert.True(RunUntil(() => Shows("validAnswer") && !Shows("invalidAnswer")));
                Do("click PuzzleVariationPanel.OnSaveClick");
                Do("click PuzzleSolver.OnSubmitClick");
                Assert.True(RunUntil(() => Shows("Your solutions submitted successfully.")));
                Do("click InformationPopup.OnButtonClick");
                // the discussion: the submitted variation, and the score with one wrong attempt (20 - 4 + the time bonus)
                Assert.True(RunUntil(() => Object.FindObjectOfType<TeamGameChat>() != null && Shows("Score = 36")));
                // The discussion lists the submitted variation among the white moves.
                Assert.True(Shows("whiteMoves [Text: \"1. Ra8#"));

                // The owner's socket ends the discussion. The solver gets the notice and is
                // returned to the lobby.
                alice.Send(new JObject { ["messageId"] = 1300024, ["puzzleId"] = puzzleId });
                Assert.True(RunUntil(() => Shows("has ended this discussion.")));
                Do("click InformationPopup.OnButtonClick");
                Assert.True(RunUntil(InLobby));
            }

            // the completed puzzle comes from the player's database: the server lists it no more
            Start("&u=bob@example.com&p=bob12345");
            Assert.True(RunUntil(InLobby));
            Do("click LobbyBottomButtons.OnPuzzleButtonClick");
            Assert.True(RunUntil(() => Shows("Puzzle : " + puzzleId)));
            // Reads the client's local store directly, proving the link was kept there with status
            // 5.
            Assert.Contains(SQLConnection.Instance.GetCompletedPuzzles(), link => link.puzzle.puzzleId == puzzleId && link.status == 5);
        }

        [Fact]
        public void DiscussionShowsSubmissionsRelaysChatListsParticipantsAndOwnerEndsIt()
        {
            TestSetup.UseFreshDataFolder();
            long puzzleId;
            using (SocketPlayer alice = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                // The owner's socket only posts and disconnects. The owner later takes part
                // through the program itself.
                puzzleId = PostPuzzle(alice, 2);
            }
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                // The solver picks, waits, submits and sends 1300016. Waiting for the reply
                // 1300017 puts all of this on the server before the owner opens the puzzle.
                PickPuzzle(bob, puzzleId);
                System.Threading.Thread.Sleep(50); // the table lists only who took time to solve
                SubmitMate(bob, puzzleId);
                bob.Send(new JObject { ["messageId"] = 1300016, ["puzzleId"] = puzzleId });
                bob.WaitFor(1300017);

                OpenAlicesPuzzle(puzzleId);
                // The owner's discussion view shows the solver's submitted Ra8# line.
                Assert.True(RunUntil(() => Object.FindObjectOfType<TeamGameChat>() != null && Shows("whiteMoves [Text: \"1. Ra8#")));

                Do("type TextEnter.chatInput Nice mate!");
                Do("click TextEnter.OnSendButtonClick");
                // The owner's chat line reaches the solver's socket with the owner's display name.
                // The filter skips any other 1300019 message.
                Assert.Equal("Alice Coach", (string)bob.WaitFor(1300019, m => (string)m["chatMessage"] == "Nice mate!")["chatOwner"]["name"]);
                // A reply from the solver with replyChatId 0 must appear in the owner's chat.
                bob.Send(new JObject { ["messageId"] = 1300021, ["puzzleId"] = puzzleId, ["chatMessage"] = "Thanks coach", ["replyChatId"] = 0 });
                Assert.True(RunUntil(() => Shows("message [Text: \"Thanks coach\"]")));

                Do("click ParticipantsButton.OnClick");
                // 40 is one valid variation (20) plus the time bonus (20) with no wrong attempt,
                // against 36 in the tests that make one.
                Assert.True(RunUntil(() => Shows("playerName [Text: \"Bob Student\"]") && Shows("totalScore [Text: \"40\"]")));

                Do("click GameMenuButton.OnGameMenuClick");
                Do("click GameMenuPopup.OnEndDiscussion");
                Do("click ConfirmationPopup.OnYesClick");
                // Ending the discussion sends the solver 1300025 and then a link update for this
                // puzzle with status 5, the status the completed list uses.
                bob.WaitFor(1300025);
                bob.WaitFor(1300003, m => (long)m["puzzle"]["puzzleId"] == puzzleId && (int)m["status"] == 5);
                Assert.True(RunUntil(InLobby));
            }
        }

        [Fact]
        public void ScorePopupsShowTheSolversScoreAndTheRatingTable()
        {
            TestSetup.UseFreshDataFolder();
            long puzzleId;
            using (SocketPlayer alice = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                puzzleId = PostPuzzle(alice, 2);
            }
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                PickPuzzle(bob, puzzleId);
                // A check of the king move g1h1 comes back with isValid false. It is the only
                // wrong move in this test, so it is the -4 in the total below.
                bob.Send(new JObject { ["messageId"] = 1300026, ["puzzleId"] = puzzleId, ["puzzleVariation"] = new JObject { ["moveNames"] = "g1h1", ["moveNotations"] = "Kh1" } });
                Assert.False((bool)bob.WaitFor(1300028)["isValid"]);
                // The sleep gives solving a measurable duration, since the participants table
                // lists only solvers who took time.
                System.Threading.Thread.Sleep(50);
                SubmitMate(bob, puzzleId);
                // Waiting for 1300011 settles the submission before the socket closes.
                bob.WaitFor(1300011);
            }

            OpenAlicesPuzzle(puzzleId);
            Assert.True(RunUntil(() => Object.FindObjectOfType<ParticipantsButton>() != null));
            Do("click ParticipantsButton.OnClick");
            Assert.True(RunUntil(() => Shows("playerName [Text: \"Bob Student\"]")));
            Do("click PuzzleParticipantRow.OnPlayerRowClick");
            // one valid variation (20), one wrong attempt (-4), solved within the first time limit (+20)
            Assert.True(RunUntil(() => Shows("totalScore [Text: \"20 - 4 + 20 = 36\"]")));
            Do("click ScoreCalculationDetailsPopup.OnMoreClick");
            // The details popup names the difficulty and lists three time bands, +20, +10 and -10.
            // The +20 in the total above is the first of them.
            Assert.True(RunUntil(() => Shows("detailsHeader [Text: \"Hard Difficulty\"]")));
            Assert.True(Shows("timeValues [Text: \"+ 20\n+ 10\n- 10\"]"));
        }

        [Fact]
        public void SystemPuzzleUploadReachesTheAdminModuleOfTheLaunchData()
        {
            // adminServer points the admin module at the port after the game server's, and the
            // server's printed requests are checked at the end.
            StartInLobby("&u=alice@example.com&p=alice123&adminServer=127.0.0.1:" + (Server.Port + 1));
            Do("click LobbyBottomButtons.OnPuzzleButtonClick");
            Do("click PuzzlePopup.OnCreatePuzzleClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<UploadGamesMenuPopup>() != null && Object.FindObjectOfType<PuzzleCreator>() != null));
            Do("click UploadGamesMenuPopup.OnUploadFENClick");
            Do("type FenUploadPopup.inputField 7k/8/6K1/8/8/8/8/R7 w - - 0 1");
            Do("click FenUploadPopup.OnUpdateClick");
            // The counts after loading and after Solve serve only as readiness signals.
            Assert.True(RunUntil(() => Object.FindObjectsOfType<SinglePawn>().Length == 9));
            Do("click PuzzleCreator.OnSolveClick");
            Assert.True(RunUntil(() => Object.FindObjectsOfType<SinglePawn>().Length == 3 && Shows("systemPuzzleButton")));
            Do("click SinglePawn(Clone)[2].MouseDown");
            // The rook comes third in FEN order, after the two kings. Square(Clone)[56] makes it
            // a1a8, the move that must appear in the uploaded body.
            Do("click Square(Clone)[56].PointerClick");
            Do("click PuzzleVariationPanel.OnSaveClick");
            Do("click PuzzleSolver.OnSystemPuzzleClick");
            Assert.True(RunUntil(() => Shows("Puzzle uploaded successfully.")));
            // Scans the server's log for the incoming POST and checks that both the FEN and the
            // move travelled in the request body.
            Assert.True(ServerPrinted(line => line.StartsWith("<- POST /admin-module/savePuzzle") && line.Contains("\"fen\":\"7k/8/6K1/8/8/8/8/R7 w") && line.Contains("a1a8")));
        }

        [Fact]
        public void PgnFileOfTheDialogSettingListsItsGamesAndOpensOneWithItsVariations()
        {
            TestSetup.UseFreshDataFolder();
            // Two games: one from the start position with a comment and a side line, and one from
            // a set-up FEN whose main line and variation both end in mate.
            string pgn = System.IO.Path.Combine(Application.persistentDataPath, "games.pgn");
            System.IO.File.WriteAllText(pgn, "[Event \"Club Championship\"]\n[White \"Alice Coach\"]\n[Black \"Bob Student\"]\n[Result \"1-0\"]\n\n"
                + "1. e4 e5 2. Nf3 {Developing} Nc6 (2... d6 3. d4) 3. Bc4 1-0\n\n"
                + "[Event \"Back rank drills\"]\n[Result \"1-0\"]\n[SetUp \"1\"]\n[FEN \"7k/8/6K1/8/8/8/8/R7 w - - 0 1\"]\n\n"
                + "1. Ra8# {at once} (1. Rb1 Kg8 2. Rb8#) 1-0\n");
            // DialogPath is static and decides which file the upload reads. It is set before the
            // upload and reset to null in finally whatever the outcome.
            UtilsLayer.DialogPath = pgn;
            try
            {
                Start("&u=alice@example.com&p=alice123");
                Assert.True(RunUntil(InLobby));
                Do("click LobbyBottomButtons.OnPuzzleButtonClick");
                Do("click PuzzlePopup.OnCreatePuzzleClick");
                Assert.True(RunUntil(() => Object.FindObjectOfType<UploadGamesMenuPopup>() != null && Object.FindObjectOfType<PuzzleCreator>() != null));
                Do("click UploadGamesMenuPopup.OnUploadPGNClick");
                // Both games are listed. The second is labelled Mate in 2 Moves, the length of its
                // longer line (1. Rb1 Kg8 2. Rb8#), in the field named eventDate.
                Assert.True(RunUntil(() => Shows("eventName [Text: \"Club Championship\"]") && Shows("eventDate [Text: \"Mate in 2 Moves\"]")));

                Do("click PGNLinkPrefab(Clone)[1].OnCompletedGameClick");
                // The second game gives two variations, the main line and the Rb1 line, with V-2
                // naming one of them. Three pieces are the set-up position's.
                Assert.True(RunUntil(() => Shows("variationName [Text: \"V-2\"]") && Object.FindObjectsOfType<SinglePawn>().Length == 3));
                Assert.True(Shows("whiteNotationText [Text: \"1. Ra8#"));
                // the variation played move by move on the board
                Do("click PuzzleVariationPanel(Clone)[0].OnPlayClick true");
                // After the panel at index 0 has played through, the rook is on b8 and the black
                // king on g8. That is the end of 1. Rb1 Kg8 2. Rb8#, so this panel holds the side
                // line.
                Assert.True(RunUntil(() => Board.Instance.GetCurrentBoardFENString().StartsWith("1R4k1/8/6K1/")));
            }
            finally
            {
                UtilsLayer.DialogPath = null;
            }
        }

        [Fact]
        public void CoachSteppingThroughPgnGameSeesItsCommentAndVariationAndAnnotatesAMove()
        {
            TestSetup.UseFreshDataFolder();
            string pgn = System.IO.Path.Combine(Application.persistentDataPath, "game.pgn");
            // One game with a comment after Nf3 and a side line, 2... d6 3. d4.
            System.IO.File.WriteAllText(pgn, "[Event \"Club Championship\"]\n[White \"Alice Coach\"]\n[Black \"Bob Student\"]\n[Result \"1-0\"]\n\n"
                + "1. e4 e5 2. Nf3 {Developing the knight} Nc6 (2... d6 3. d4) 3. Bc4 1-0\n");
            UtilsLayer.DialogPath = pgn;
            try
            {
                // the coach at the table of a session she starts now uploads the PGN file
                Start("&u=alice@example.com&p=alice123");
                Assert.True(RunUntil(InLobby));
                // The coaching list is opened by invoking LobbyController's request handler by
                // name.
                Do("click LobbyController.RequestMyOnlineCoachingList");
                Assert.True(RunUntil(() => Object.FindObjectOfType<CoachingListPopup>() != null));
                Do("click CoachingListPopup.OnCreateCoachingClick");
                Assert.True(RunUntil(() => Shows("Batch A (1 Members)")));
                Do("click coachListView/player.OnSelect");
                Do("click batch.OnClick");
                // A session is created for the one-member Batch A and saved, which seats the coach
                // at the coaching table.
                Do("click CreateCoachingPopup.OnSaveSessionClicked");
                Assert.True(RunUntil(() => Object.FindObjectOfType<CoachingPanel>() != null));
                // The condition never holds, so this only lets the program run for the given span
                // before Upload is clicked. The false result is ignored.
                RunUntil(() => false, 1);
                Do("click CoachingPanel.OnUploadClick");
                Do("click UploadGamesMenuPopup.OnUploadPGNClick");
                Assert.True(RunUntil(() => Shows("eventName [Text: \"Club Championship\"]")));
                Do("click PGNLinkPrefab.OnCompletedGameClick");
                // Opening the game shows its comment and its side line in the notation.
                Assert.True(RunUntil(() => Shows("Developing the knight") && Shows("2... d6")));

                // Three steps forward from the start reach the position after 2. Nf3, the move
                // that carries the comment.
                for (int i = 0; i < 3; i++)
                {
                    Do("click PGNHolder.OnRightArrowClick");
                }
                // The prefix is the board after 1. e4 e5 2. Nf3.
                Assert.True(RunUntil(() => Board.Instance.GetCurrentBoardFENString().StartsWith("rnbqkbnr/pppp1ppp/8/4p3/4P3/5N2/PPPP1PPP/RNBQKB1R")));
                Do("click PGNHolder.OnAnnotationClick");
                Do("click nagView(Clone)[0].OnClick");
                // The first annotation choice marks the current move, shown as 2. Nf3 !.
                Assert.True(RunUntil(() => Shows("2. Nf3 !")));
                // the coach ends the session (a coach's next login would go back to its table)
                Do("click GameTableController.OnExitClick");
                Do("click ConfirmationPopup.OnYesClick");
                // The confirmation text shows that the session was ended, not merely left.
                Assert.True(RunUntil(() => Shows("You have ended the coaching session.")));
            }
            finally
            {
                UtilsLayer.DialogPath = null;
            }
        }

        [Fact]
        public void CoachSharesTheGamesOfACourseFileWithABatch()
        {
            StartInLobby("&u=alice@example.com&p=alice123");
            Do("click PlayerButtons.OnCourseButtonClick");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"Courses\"]")));
            Do("click CourseListPopup.ShowFolders 01");
            Do("click CourseFile.ClickedOnMe");
            // The course file in folder 01 opens a game list with its theory headings and a share
            // button.
            Assert.True(RunUntil(() => Shows("shareButton") && Shows("<b>Theory :</b> Rook behind the passed pawn") && Shows("<b>Theory :</b> Cut off the king")));
            Do("click PGNListPopup.OnShareClick");
            Assert.True(RunUntil(() => Shows("groupName [Text: \"Batch A\"]")));
            Do("click GroupSelectionRow(Clone)[1].OnRowClick");
            Assert.True(RunUntil(() => Shows("messageText [Text: \"Assigned Successfully\"]")));
            // The logged share request lists both games by id, 4 and 5, and the chosen group 2.
            Assert.True(ServerPrinted(line => line.StartsWith("<- ") && line.Contains("\"messageId\":1700045") && line.Contains("\"idList\":[4,5]") && line.Contains("\"selectedGroupId\":2")));

            // one question taken back from the batch: the other stays assigned
            Do("click PGNLinkPrefab[0].OnAssignedClick");
            // The first game's assigned marker opens the group popup with Batch A already
            // selected, and clicking the row again unassigns it.
            Assert.True(RunUntil(() => Shows("selectedGroupName [Text: \"Batch A\"]")));
            Do("click GroupSelectionRow(Clone)[1].OnRowClick");
            Assert.True(RunUntil(() => Shows("messageText [Text: \"Unassigned from the batch\"]")));
            // Splitting on the marker gives two parts when it occurs once, so exactly one game is
            // still shown as assigned to Batch A.
            Assert.Equal(2, Host.Program.Show().Split("<b>Assigned to :</b>  Batch A").Length);
        }
    }
}
