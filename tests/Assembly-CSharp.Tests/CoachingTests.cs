/*
 * Drives the running program through its online coaching screens with scripted clicks and typing
 * through Do, then polls with Until until the text dump from Host.Program.Show matches. The other
 * session members are played by SocketPlayer connections that send, and wait for, JSON messages
 * keyed by messageId. The private helpers give the common path: CreateSession sends the creation
 * request and returns the new coachingID, StartSession also waits for the coach's 1800013 message
 * carrying that id, AtTable checks that the current controller is that session's table, and
 * EndSession closes a session at a test's end. Player id 2 is the student that CreateSession
 * invites and 4 the other coach, the ids the raised hand, call message and selection checks
 * expect.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Byn.Awrtc;
using Byn.Awrtc.Unity;
using Newtonsoft.Json.Linq;
using Xunit;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The online coaching jobs, run from the program's start: sessions, the coaching table, its video call, and videos.</summary>
    public class CoachingTests : JobTests
    {
        public CoachingTests(GameServerFixture server) : base(server)
        {
        }

        /// <summary>
        /// Restarts the program as the given account and blocks until the lobby shows, so one test
        /// can switch accounts by calling it again, as the first test does with three accounts in
        /// turn.
        /// </summary>
        private void StartAs(string email, string password)
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=" + email + "&p=" + password);
            Until(InLobby);
        }

        [Fact]
        public void MySessionsListsCoachesSessionAndTellsWhenThereIsNone()
        {
            StartAs("alice@example.com", "alice123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            // The coach's existing session is listed by its title.
            Until(() => Shows("title [Text: \"Opening Principles\"]"));

            // a coach with no session: the popup's message and the create popup; a student with none: a toast
            StartAs("dave@example.com", "dave1234");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            // The message and an open CreateCoachingPopup must hold at the same poll, so the
            // create popup has to appear while the message is still on screen.
            Until(() => Shows("You have not created any Online Coaching Session.") && Object.FindObjectOfType<CreateCoachingPopup>() != null);

            StartAs("carol@example.com", "carol123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Until(() => Shows("You have not been part of any Online Coaching Session."));
            // Checked only after the toast has shown, so the list popup had its chance to open and
            // did not.
            Assert.Null(Object.FindObjectOfType<CoachingListPopup>());
        }

        [Fact]
        public void CoachCreatesEditsAndDeletesSession()
        {
            StartAs("alice@example.com", "alice123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Until(() => Object.FindObjectOfType<CoachingListPopup>() != null);
            Do("click CoachingListPopup.OnCreateCoachingClick");
            // Before any field is filled, the create popup already lists the coaches and the
            // batches with their member counts.
            Until(() => Shows("nameText [Text: \"Dave Coach\"]") && Shows("Batch A (1 Members)"));

            // An empty title is saved first: the title message comes before the coach message, so
            // the two checks must run in this order.
            Do("type CreateCoachingPopup.titleText ");
            Do("click CreateCoachingPopup.OnSaveSessionClicked");
            Until(() => Shows("Please enter the title of the Session."));
            Do("click InformationPopup.hidePopup");
            Do("type CreateCoachingPopup.titleText Endgame Basics");
            Do("click CreateCoachingPopup.OnSaveSessionClicked");
            Until(() => Shows("Please select at least one Coach for the Session."));
            Do("click InformationPopup.hidePopup");

            // the other coach, the batch's student, next year's date and one and a half hours
            CoachingSelectingUserView[] players = Object.FindObjectsOfType<CoachingSelectingUserView>();
            // OnSelect is called directly on every selectable user view, so all of them are ticked
            // at once; the edit check further down expects the same full set to come back ticked.
            Array.ForEach(players, p => p.OnSelect());
            Do("click CreateCoachingPopup.OnStartsDateClick");
            // Next year keeps the date in the future whenever the test runs; Select takes the day,
            // month and year scroller values in that order.
            Select("dateSelectionPrefab", "05", "Jun", (DateTime.Now.Year + 1).ToString());
            Select("timeSelectionPrefab", "10", "30", "AM");
            Do("click DateSelectionPanel.OnOkayClick");
            Do("click CreateCoachingPopup.OnDurationClick");
            // The duration picker reuses the time scrollers with an empty third value, and 01 and
            // 30 show as "1 hr : 30 mins".
            Select("timeSelectionPrefab", "01", "30", "");
            Do("click DateSelectionPanel.OnOkayClick");
            Until(() => Shows("durationText [Text: \"1 hr : 30 mins\"]"));
            Do("click CreateCoachingPopup.OnSaveSessionClicked");
            Until(() => Shows("title [Text: \"Endgame Basics\"]"));

            // the edit shows the saved values
            Array.Find(Object.FindObjectsOfType<CoachingItem>(), i => i.CoachingData.topic == "Endgame Basics").OnClick();
            // Clicking the saved item reopens the popup in edit mode: the start reads back as "05
            // Jun, <next year> 10:30 AM", the button says Save Session and the title field holds
            // the saved title.
            Until(() => Shows("startsDateText [Text: \"05 Jun, " + (DateTime.Now.Year + 1) + " 10:30 AM\"]")
                && Shows("saveButtonText [Text: \"Save Session\"]") && Shows("titleText [InputField: \"Endgame Basics\"]"));
            Assert.All(Object.FindObjectsOfType<CoachingSelectingUserView>(), p => Assert.True(p.IsSelected));
            Do("type CreateCoachingPopup.titleText Endgame Mastery");
            Do("click CreateCoachingPopup.OnSaveSessionClicked");
            // Saving an edit renames the list item in place and closes the popup.
            Until(() => Shows("title [Text: \"Endgame Mastery\"]") && Object.FindObjectOfType<CreateCoachingPopup>() == null);

            // another session's edit ticks only its own coaches, and a new session starts with nobody ticked
            RunUntil(() => false, 1);
            Array.Find(Object.FindObjectsOfType<CoachingItem>(), i => i.CoachingData.topic == "Opening Principles").OnClick();
            Until(() => Shows("titleText [InputField: \"Opening Principles\"]"));
            // The view with ID 4 is the other coach, who is ticked in the session saved above but
            // not in this one, so each session's edit loads its own selection instead of keeping
            // the last one.
            Assert.False(Array.Find(Object.FindObjectsOfType<CoachingSelectingUserView>(), p => p.ID == 4).IsSelected);
            Do("click CreateCoachingPopup.hidePopup");
            RunUntil(() => false, 1);
            Do("click CoachingListPopup.OnCreateCoachingClick");
            Until(() => Shows("saveButtonText [Text: \"Create Session\"]"));
            // A new session's popup has every user unticked, even right after editing sessions
            // that ticked them.
            Assert.All(Object.FindObjectsOfType<CoachingSelectingUserView>(), p => Assert.False(p.IsSelected));
            Do("click CreateCoachingPopup.hidePopup");

            // still the creator's to edit; delete asks first
            RunUntil(() => false, 1);
            Array.Find(Object.FindObjectsOfType<CoachingItem>(), i => i.CoachingData.topic == "Endgame Mastery").OnClick();
            Until(() => Shows("saveButtonText [Text: \"Save Session\"]"));
            Do("click CreateCoachingPopup.OnCancelSessionClicked");
            // The confirmation quotes the session's title, and the item leaves the list only after
            // Yes.
            Until(() => Shows("Are you sure you want to Cancel the Session of Endgame Mastery?"));
            Do("click ConfirmationPopup.OnYesClick");
            Until(() => !Shows("Endgame Mastery"));
        }

        [Fact]
        public void CoachStartsSessionNowMembersReachTableAndAreTakenBackInAtLogin()
        {
            // Both members connect before the coach's program starts, so they are online when the
            // session is created; the using blocks close their connections even when an assertion
            // fails.
            using (SocketPlayer student = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            using (SocketPlayer otherCoach = new SocketPlayer(Server.Port, "dave@example.com", "dave1234"))
            {
                // the coach creates a session for the other coach and Batch A that starts now, while they are online
                StartAs("alice@example.com", "alice123");
                Do("click LobbyController.RequestMyOnlineCoachingList");
                Until(() => Object.FindObjectOfType<CoachingListPopup>() != null);
                Do("click CoachingListPopup.OnCreateCoachingClick");
                Until(() => Shows("Batch A (1 Members)") && Shows("startsDateText [Text: \"Start Now\"]"));
                Do("type CreateCoachingPopup.titleText Live Lesson");
                // Ticks the coach view under coachListView and the batch, whose one member is the
                // student.
                Do("click coachListView/player.OnSelect");
                Do("click batch.OnClick");
                Do("click CreateCoachingPopup.OnSaveSessionClicked");
                // The new session's id comes from the student's first 1800013 message; the other
                // coach's wait is then filtered by that id, so an older message cannot match.
                long coachingID = (long)student.WaitFor(1800013)["coachingItem"]["coachingID"];
                otherCoach.WaitFor(1800013, m => (long)m["coachingItem"]["coachingID"] == coachingID);
                // The coach's own program must reach that session's table and show both other
                // members by name.
                Until(() => AtTable(coachingID)
                    && Shows("playerName [Text: \"Bob Student\"]") && Shows("playerName [Text: \"Dave Coach\"]"));

                // a new login during the session takes the coach back to the table
                Start("&u=alice@example.com&p=alice123");
                Until(() => AtTable(coachingID)
                    && Shows("playerName [Text: \"Bob Student\"]"));
                // Show is a snapshot, so these absence checks hold for the screen as it is once
                // the wait above has passed.
                Assert.False(Shows("videoOffIcon")); // no one's video was switched off
                Assert.False(Shows("muteIcon")); // and no one was muted
                // The session is ended and deleted through the other coach's connection, with that
                // coach's id as coachID.
                EndSession(otherCoach, coachingID);
            }
        }

        [Fact]
        public void CoachingTableShowsCoachsActionsToStudentAndStudentsToCoach()
        {
            // Here the program plays the student and the coach is only a socket, the reverse of
            // the previous test.
            using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                // a session a few seconds ahead: a join before its time starts nothing; at its time Bob is taken to the table
                StartAs("bob@example.com", "bob12345");
                // The start time is local and three seconds ahead, written in the "yyyy-MM-dd
                // HH:mm:ss.0" form the creation request carries.
                long id = CreateSession(coach, DateTime.Now.AddSeconds(3).ToString("yyyy-MM-dd HH:mm:ss.0"));
                // The coach asks to join with 1800012 before the start time, then sends 1800002
                // and waits for its 1800003 reply.
                coach.Send(new JObject { ["messageId"] = 1800012, ["coachingID"] = id });
                coach.Send(new JObject { ["messageId"] = 1800002 });
                coach.WaitFor(1800003);
                // Received holds what has arrived so far, so checking it after the 1800003 reply
                // covers everything sent to the coach before that reply; neither 1800013 nor
                // 1800059 may be among it.
                Assert.DoesNotContain(coach.Received, m => (int)m["messageId"] == 1800013 || (int)m["messageId"] == 1800059);
                // The student does nothing, yet the program moves to the table once the time
                // passes, and shows OFFLINE until a live message arrives.
                Until(() => AtTable(id) && Shows("liveText [Text: \"OFFLINE\"]"));
                RunUntil(() => false, 1); // the table sets up its board

                // as the coach's table sends them
                string start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
                // A move link is the position, the move in SAN and in from-to squares, then a
                // trailing mark: the next move goes out ending in "-", the "!" annotation
                // addresses that "-" link, and the comment text then addresses the link that now
                // ends in "!".
                string e4 = "rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR w KQkq - 0 1 e4 e2e4 ";
                coach.Send(new JObject { ["messageId"] = 1800055, ["coachingID"] = id, ["topic"] = "Rook Endgames" });
                // isLive true turns the label from OFFLINE to LIVE in the check below.
                coach.Send(new JObject { ["messageId"] = 1800054, ["coachindID"] = id, ["isLive"] = true });
                coach.Send(new JObject { ["messageId"] = 1800015, ["coachingID"] = id, ["selectedLink"] = start, ["nextMove"] = e4 + "-", ["updateStudents"] = true });
                coach.Send(new JObject { ["messageId"] = 1800018, ["coachingID"] = id, ["selectedLink"] = e4 + "-", ["notationAnnotation"] = "!" });
                coach.Send(new JObject { ["messageId"] = 1800019, ["coachingID"] = id, ["selectedLink"] = e4 + "!", ["text"] = "Controls the centre" });
                // The green d2d4 arrow and the red mark on d5 are checked on Board.Instance
                // itself, not through the screen text.
                coach.Send(new JObject { ["messageId"] = 1800022, ["coachingID"] = id, ["arrow"] = new JObject { ["squareNames"] = "d2d4", ["arrowColor"] = "Green" } });
                coach.Send(new JObject { ["messageId"] = 1800025, ["coachingID"] = id, ["squareNameList"] = new JArray("d5"), ["markColorList"] = new JArray("Red") });
                // whiteAtTheBottom false flips the board, which is checked through
                // Board.Instance.WhiteAtTheBottom.
                coach.Send(new JObject { ["messageId"] = 1800024, ["coachingID"] = id, ["whiteAtTheBottom"] = false });
                coach.Send(new JObject { ["messageId"] = 1800026, ["coachingID"] = id, ["mute"] = true });
                coach.Send(new JObject { ["messageId"] = 1800048, ["sourceID"] = id, ["chatType"] = 2, ["chatMessage"] = "Welcome Bob",
                    ["chatOwner"] = new JObject { ["playerId"] = 1, ["name"] = "Alice Coach", ["coachingID"] = id } });
                // All these effects are polled together, so the wait passes only once every
                // message above has been applied; "1. e4 !" is the move list entry after the
                // annotation.
                Until(() => Shows("puzzleQuestionText [Text: \"Rook Endgames\"]") && Shows("liveText [Text: \"LIVE\"]") && Shows("1. e4 !")
                    && Shows("Controls the centre") && Shows("message [Text: \"Welcome Bob\"]") && Shows("muteIcon") && !Board.Instance.WhiteAtTheBottom
                    && Board.Instance.GetAllArrows<Messages.CoachingArrow>().Exists(a => a.squareNames == "d2d4") && Board.Instance.GetSquareByName("d5").IsSquareSelected);
                // A new fen replaces the whole board: in this lone rook position the rook image
                // appears and no pawn image remains.
                coach.Send(new JObject { ["messageId"] = 1800014, ["coachingID"] = id, ["fen"] = "8/8/8/4k3/8/8/4K3/4R3 w - - 0 1" });
                Until(() => Shows("[Image: \"whiteRook\"]") && !Shows("[Image: \"whitePawn\"]"));

                // the student raises a hand and chats; the coach ends the session
                Do("click CoachingPanel.OnRaiseHandClick");
                // Raising a hand asks for confirmation first; the chat is typed and sent through
                // TextEnter after that.
                Do("click ConfirmationPopup.OnYesClick");
                Do("type TextEnter.chatInput I have a question");
                Do("click TextEnter.OnSendButtonClick");
                // The coach's socket must get a raised hand with raiseStatus true from user 2, and
                // then the chat text.
                coach.WaitFor(1800029, m => (bool)m["raiseStatus"] && (long)m["raisedHandUser"] == 2);
                coach.WaitFor(1800048, m => (string)m["chatMessage"] == "I have a question");
                // The end message carries coach.PlayerId as coachID; the student sees the notice
                // with the coach's name and, after its button, is back in the lobby with the
                // coaching list open.
                coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = id, ["coachID"] = coach.PlayerId });
                Until(() => Shows("Alice Coach has ended the coaching session."));
                Do("click InformationPopup.OnButtonClick");
                Until(() => InLobby() && Object.FindObjectOfType<CoachingListPopup>() != null);
            }
        }

        [Fact]
        public void VideoCallShowsEachMembersVideoInTheirBoxAndCoachsVideoOffAndMute()
        {
            // Binding to port 0 lets the system pick a free loopback port; the listener is
            // released at once and only its number is kept, to build the signaling address that
            // both the program and the extra call use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string signaling = "ws://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/coaching";
            probe.Stop();
            using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                // a session of Alice, Dave and Bob: Dave and Bob in the call
                TestSetup.UseFreshDataFolder();
                // The signaling address reaches the program through the start arguments, which is
                // why this test picks the fresh data folder itself instead of using StartAs.
                Start("&u=bob@example.com&p=bob12345&signaling=" + signaling);
                Until(InLobby);
                // The extra id 4 adds the other coach, whose call is played below.
                long id = StartSession(coach, 4);
                Until(() => AtTable(id));

                // Dave's call, as his video call layer joins it with his camera and says who he is
                ICall daveCall = UnityCallFactory.Instance.Create(new NetworkConfig { SignalingUrl = signaling, IsConference = true });
                string bobSaid = null;
                daveCall.CallEvent += (sender, e) =>
                {
                    // When a connection is accepted this side sends its player id "4" reliably,
                    // and it keeps the last text message it received.
                    if (e is CallAcceptedEventArgs accepted) daveCall.Send("4", true, accepted.ConnectionId);
                    if (e is MessageEventArgs message) bobSaid = message.Content;
                };
                daveCall.Configure(new MediaConfig { Video = true });
                // awrtc delivers call events only during Update, so Update runs after Configure
                // and again on every poll of the wait below.
                daveCall.Update();
                // The room name is "Coaching-" plus the session id; the wait below needs the
                // program to reach this call there.
                daveCall.Listen("Coaching-" + id);
                Func<long, CoachingPlayerView> view = playerId => Array.Find(Object.FindObjectsOfType<CoachingPlayerView>(), v => v.PlayerID == playerId);
                // the video from the call in that member's box
                Func<long, bool, VideoCallHolder> video = (playerId, all) => view(playerId) == null ? null
                    : Array.Find(view(playerId).VideoHolder.GetComponentsInChildren<VideoCallHolder>(all), h => h.name == "videoCallHolder(Clone)");
                // video finds the member's CoachingPlayerView and the "videoCallHolder(Clone)"
                // under its VideoHolder, with all deciding whether inactive holders count. The
                // wait needs "2" from the program, an active holder with a texture in player 4's
                // box, and no holder at all in player 1's box, the socket-only coach's.
                Until(() => { daveCall.Update(); return bobSaid == "2" && video(4, false)?.GetVideoTexture != null && video(1, true) == null; });

                coach.Send(new JObject { ["messageId"] = 1800057, ["coachingID"] = id, ["coachID"] = 4, ["isVideoOff"] = true });
                coach.Send(new JObject { ["messageId"] = 1800056, ["coachingID"] = id, ["coachID"] = 4, ["mute"] = true });
                // Video off keeps the holder but makes it inactive, so it is found only when
                // inactive ones count; the video-off and mute icons are read through Get as
                // non-public fields of the view.
                Until(() => video(4, false) == null && video(4, true) != null
                    && ((GameObject)Get(view(4), "videoOffIcon")).activeSelf && ((GameObject)Get(view(4), "muteIcon")).activeSelf);
                // Disposing the call removes the holder altogether, so even the search that counts
                // inactive holders finds none.
                daveCall.Dispose();
                Until(() => video(4, true) == null);
                EndSession(coach, id);
            }
        }

        [Fact]
        public void VideoPlaysPausesAndEnds()
        {
            // With UNITY_VIDEO_LENGTH at 3 the total time shows 00:03; the finally block clears
            // it, so later tests start without it.
            Environment.SetEnvironmentVariable("UNITY_VIDEO_LENGTH", "3");
            try
            {
                using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
                {
                    long id = StartSession(coach);
                    StartAs("bob@example.com", "bob12345");
                    Until(() => AtTable(id));
                    RunUntil(() => false, 1); // the table sets up its board

                    // a video question's YouTube address, as the board shows it
                    Do("click Board.SetVideoHolder https://www.youtube.com/watch?v=YB32XYVBvao");
                    // The video is already playing once shown and has reached 00:01, so the first
                    // OnPlayButton pauses it.
                    Until(() => Shows("videoTotalTime [Text: \"00:03\"]") && Shows("videoTimeDisplay [Text: \"00:01\"]"));
                    Do("click CustomVideoPlayer.OnPlayButton");
                    UnityEngine.Video.VideoPlayer player = Object.FindObjectOfType<UnityEngine.Video.VideoPlayer>();
                    // The paused position must stay exactly the same across a run of 1.
                    double paused = player.time;
                    RunUntil(() => false, 1);
                    Assert.Equal(paused, player.time);
                    Do("click CustomVideoPlayer.OnPlayButton");
                    // The second click resumes the video, which must stop by itself at exactly 3,
                    // with the display at 00:03.
                    Until(() => !player.isPlaying && player.time == 3 && Shows("videoTimeDisplay [Text: \"00:03\"]"));
                    coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = id, ["coachID"] = coach.PlayerId });
                    Until(() => Shows("ended the coaching session."));
                    Do("click InformationPopup.OnButtonClick");
                    Until(InLobby);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_VIDEO_LENGTH", null);
            }
        }

        /// <summary>
        /// Reads an instance field by name, starting at the object's own type and walking BaseType
        /// up the chain, because DeclaredOnly lets each GetField see only the fields declared on
        /// that one type. Only non-public fields are searched, and null comes back when no type in
        /// the chain declares the field.
        /// </summary>
        private static object Get(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo info = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    return info.GetValue(target);
                }
            }
            return null;
        }

        [Fact]
        public void UninvitedPlayerCannotJoinSessionNorSeeItsTable()
        {
            using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            using (SocketPlayer carol = new SocketPlayer(Server.Port, "carol@example.com", "carol123"))
            {
                // The program plays the invited student, and the third account tries to join by
                // socket.
                StartAs("bob@example.com", "bob12345");
                long id = StartSession(coach);
                Until(() => AtTable(id));
                RunUntil(() => false, 1); // the table sets up its board
                carol.Send(new JObject { ["messageId"] = 1800012, ["coachingID"] = id });
                coach.Send(new JObject { ["messageId"] = 1800055, ["coachingID"] = id, ["topic"] = "Members only" });
                // The uninvited account's Received is checked only after the student's screen
                // shows the topic change.
                Until(() => Shows("puzzleQuestionText [Text: \"Members only\"]"));
                Assert.DoesNotContain(carol.Received, m => (int)m["messageId"] == 1800013 || (int)m["messageId"] == 1800055);
                coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = id, ["coachID"] = coach.PlayerId });
            }
        }

        // the coach creates a session that starts now for Bob (and the other coaches): it starts at once
        private static long StartSession(SocketPlayer coach, params long[] coaches)
        {
            // The wait runs on the coach's own connection and is filtered by id, so a 1800013 for
            // another session does not count.
            long coachingID = CreateSession(coach, "", coaches);
            coach.WaitFor(1800013, m => (long)m["coachingItem"]["coachingID"] == coachingID);
            return coachingID;
        }

        // a coach ends the session and deletes it: Dave has no session again
        private static void EndSession(SocketPlayer coach, long coachingID)
        {
            // Sends the end with the coach's own id, then 1800008 for the same session, and blocks
            // until the 1800009 reply arrives.
            coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = coachingID, ["coachID"] = coach.PlayerId });
            coach.Send(new JObject { ["messageId"] = 1800008, ["coachingID"] = coachingID });
            coach.WaitFor(1800009);
        }

        // the coach creates a session for Bob (and the other coaches) at the time (empty: now)
        private static long CreateSession(SocketPlayer coach, string scheduledTime, params long[] coaches)
        {
            // Every session made here invites only player 2, the student, and lists the given
            // coach ids; its id is read from the first 1800005 reply.
            coach.Send(new JObject { ["messageId"] = 1800004, ["topic"] = "Live Session", ["scheduledTime"] = scheduledTime, ["timeDuration"] = 3600000,
                ["invitedPlayers"] = new JArray(2), ["coachList"] = new JArray(coaches) });
            return (long)coach.WaitFor(1800005)["coachingItem"]["coachingID"];
        }

        private static bool AtTable(long coachingID)
        {
            // True only while the current controller is a GameTableController for that coaching
            // id; any other controller or session gives false.
            return BaseController.Instance is GameTableController table && table.CoachingID == coachingID;
        }

        private static void Until(Func<bool> done)
        {
            // Show is called after RunUntil returns, so a failed wait reports the screen as it was
            // when the wait gave up.
            Assert.True(RunUntil(done), Host.Program.Show());
        }

        // picks the values on the date selection's scrollers, as the user scrolls them
        private static void Select(string scrollers, params string[] values)
        {
            // Finds the scroller set by its GameObject name and sets all three values directly;
            // values needs at least three entries, with an empty string for a scroller left blank,
            // as in the duration's third.
            ThreeRangeSelectionPrefab range = Array.Find(Object.FindObjectsOfType<ThreeRangeSelectionPrefab>(), r => r.name == scrollers);
            range.SetSelection(values[0], values[1], values[2]);
        }
    }
}
