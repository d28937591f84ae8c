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
            Until(() => Shows("title [Text: \"Opening Principles\"]"));

            // a coach with no session: the popup's message and the create popup; a student with none: a toast
            StartAs("dave@example.com", "dave1234");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Until(() => Shows("You have not created any Online Coaching Session.") && Object.FindObjectOfType<CreateCoachingPopup>() != null);

            StartAs("carol@example.com", "carol123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Until(() => Shows("You have not been part of any Online Coaching Session."));
            Assert.Null(Object.FindObjectOfType<CoachingListPopup>());
        }

        [Fact]
        public void CoachCreatesEditsAndDeletesSession()
        {
            StartAs("alice@example.com", "alice123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Until(() => Object.FindObjectOfType<CoachingListPopup>() != null);
            Do("click CoachingListPopup.OnCreateCoachingClick");
            Until(() => Shows("nameText [Text: \"Dave Coach\"]") && Shows("Batch A (1 Members)"));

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
            Array.ForEach(players, p => p.OnSelect());
            Do("click CreateCoachingPopup.OnStartsDateClick");
            Select("dateSelectionPrefab", "05", "Jun", (DateTime.Now.Year + 1).ToString());
            Select("timeSelectionPrefab", "10", "30", "AM");
            Do("click DateSelectionPanel.OnOkayClick");
            Do("click CreateCoachingPopup.OnDurationClick");
            Select("timeSelectionPrefab", "01", "30", "");
            Do("click DateSelectionPanel.OnOkayClick");
            Until(() => Shows("durationText [Text: \"1 hr : 30 mins\"]"));
            Do("click CreateCoachingPopup.OnSaveSessionClicked");
            Until(() => Shows("title [Text: \"Endgame Basics\"]"));

            // the edit shows the saved values
            Array.Find(Object.FindObjectsOfType<CoachingItem>(), i => i.CoachingData.topic == "Endgame Basics").OnClick();
            Until(() => Shows("startsDateText [Text: \"05 Jun, " + (DateTime.Now.Year + 1) + " 10:30 AM\"]")
                && Shows("saveButtonText [Text: \"Save Session\"]") && Shows("titleText [InputField: \"Endgame Basics\"]"));
            Assert.All(Object.FindObjectsOfType<CoachingSelectingUserView>(), p => Assert.True(p.IsSelected));
            Do("type CreateCoachingPopup.titleText Endgame Mastery");
            Do("click CreateCoachingPopup.OnSaveSessionClicked");
            Until(() => Shows("title [Text: \"Endgame Mastery\"]") && Object.FindObjectOfType<CreateCoachingPopup>() == null);

            // still the creator's to edit; delete asks first
            RunUntil(() => false, 1);
            Array.Find(Object.FindObjectsOfType<CoachingItem>(), i => i.CoachingData.topic == "Endgame Mastery").OnClick();
            Until(() => Shows("saveButtonText [Text: \"Save Session\"]"));
            Do("click CreateCoachingPopup.OnCancelSessionClicked");
            Until(() => Shows("Are you sure you want to Cancel the Session of Endgame Mastery?"));
            Do("click ConfirmationPopup.OnYesClick");
            Until(() => !Shows("Endgame Mastery"));
        }

        [Fact]
        public void CoachStartsStudentJoinsAndIsTakenBackInAtLogin()
        {
            using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                long coachingID = StartSession(coach);
                StartAs("bob@example.com", "bob12345");
                Do("click LobbyController.SendPlayerCoachingJoin " + coachingID);
                Until(() => AtTable(coachingID)
                    && Shows("playerName [Text: \"Alice Coach\"]") && Shows("liveText [Text: \"OFFLINE\"]"));

                // a new login during the session takes the student back to the table
                Start("&u=bob@example.com&p=bob12345");
                Until(() => AtTable(coachingID)
                    && Shows("playerName [Text: \"Alice Coach\"]"));
                coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = coachingID, ["coachID"] = coach.PlayerId });
            }
        }

        [Fact]
        public void CoachingTableShowsCoachsActionsToStudentAndStudentsToCoach()
        {
            using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                long id = StartSession(coach);
                StartAs("bob@example.com", "bob12345");
                Do("click LobbyController.SendPlayerCoachingJoin " + id);
                Until(() => AtTable(id) && Shows("liveText [Text: \"OFFLINE\"]"));
                RunUntil(() => false, 1); // the table sets up its board

                // as the coach's table sends them
                string start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
                string e4 = "rnbqkbnr/pppppppp/8/8/4P3/8/PPPP1PPP/RNBQKBNR w KQkq - 0 1 e4 e2e4 ";
                coach.Send(new JObject { ["messageId"] = 1800055, ["coachingID"] = id, ["topic"] = "Rook Endgames" });
                coach.Send(new JObject { ["messageId"] = 1800054, ["coachindID"] = id, ["isLive"] = true });
                coach.Send(new JObject { ["messageId"] = 1800015, ["coachingID"] = id, ["selectedLink"] = start, ["nextMove"] = e4 + "-", ["updateStudents"] = true });
                coach.Send(new JObject { ["messageId"] = 1800018, ["coachingID"] = id, ["selectedLink"] = e4 + "-", ["notationAnnotation"] = "!" });
                coach.Send(new JObject { ["messageId"] = 1800019, ["coachingID"] = id, ["selectedLink"] = e4 + "!", ["text"] = "Controls the centre" });
                coach.Send(new JObject { ["messageId"] = 1800022, ["coachingID"] = id, ["arrow"] = new JObject { ["squareNames"] = "d2d4", ["arrowColor"] = "Green" } });
                coach.Send(new JObject { ["messageId"] = 1800025, ["coachingID"] = id, ["squareNameList"] = new JArray("d5"), ["markColorList"] = new JArray("Red") });
                coach.Send(new JObject { ["messageId"] = 1800024, ["coachingID"] = id, ["whiteAtTheBottom"] = false });
                coach.Send(new JObject { ["messageId"] = 1800026, ["coachingID"] = id, ["mute"] = true });
                coach.Send(new JObject { ["messageId"] = 1800048, ["sourceID"] = id, ["chatType"] = 2, ["chatMessage"] = "Welcome Bob",
                    ["chatOwner"] = new JObject { ["playerId"] = 1, ["name"] = "Alice Coach", ["coachingID"] = id } });
                Until(() => Shows("puzzleQuestionText [Text: \"Rook Endgames\"]") && Shows("liveText [Text: \"LIVE\"]") && Shows("1. e4 !")
                    && Shows("Controls the centre") && Shows("message [Text: \"Welcome Bob\"]") && Shows("muteIcon") && !Board.Instance.WhiteAtTheBottom
                    && Board.Instance.GetAllArrows<Messages.CoachingArrow>().Exists(a => a.squareNames == "d2d4") && Board.Instance.GetSquareByName("d5").IsSquareSelected);
                coach.Send(new JObject { ["messageId"] = 1800014, ["coachingID"] = id, ["fen"] = "8/8/8/4k3/8/8/4K3/4R3 w - - 0 1" });
                Until(() => Shows("[Image: \"whiteRook\"]") && !Shows("[Image: \"whitePawn\"]"));

                // the student raises a hand and chats; the coach ends the session
                Do("click CoachingPanel.OnRaiseHandClick");
                Do("click ConfirmationPopup.OnYesClick");
                Do("type TextEnter.chatInput I have a question");
                Do("click TextEnter.OnSendButtonClick");
                coach.WaitFor(1800029, m => (bool)m["raiseStatus"] && (long)m["raisedHandUser"] == 2);
                coach.WaitFor(1800048, m => (string)m["chatMessage"] == "I have a question");
                coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = id, ["coachID"] = coach.PlayerId });
                Until(() => Shows("Alice Coach has ended the coaching session."));
                Do("click InformationPopup.OnButtonClick");
                Until(() => InLobby() && Object.FindObjectOfType<CoachingListPopup>() != null);
            }
        }

        [Fact]
        public void VideoCallShowsMembersToEachOtherAndCoachsVideoOffAndMute()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string signaling = "ws://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/coaching";
            probe.Stop();
            using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                long id = StartSession(coach);
                TestSetup.UseFreshDataFolder();
                Start("&u=bob@example.com&p=bob12345&signaling=" + signaling);
                Until(InLobby);

                // the coach's call, as the coach's video call layer joins it with its camera
                ICall coachCall = UnityCallFactory.Instance.Create(new NetworkConfig { SignalingUrl = signaling, IsConference = true });
                bool studentJoined = false;
                coachCall.CallEvent += (sender, e) => studentJoined |= e.Type == CallEventType.CallAccepted;
                coachCall.Configure(new MediaConfig { Video = true, IdealWidth = 320, IdealHeight = 240 });
                coachCall.Update();
                coachCall.Listen("Coaching-" + id);
                Do("click LobbyController.SendPlayerCoachingJoin " + id);
                Func<CoachingPlayerView> coachView = () => Array.Find(Object.FindObjectsOfType<CoachingPlayerView>(), v => v.PlayerID == 1);
                // the coach's video from the call, in the coach's view
                Func<bool, VideoCallHolder> coachVideo = all => coachView() == null ? null
                    : Array.Find(coachView().VideoHolder.GetComponentsInChildren<VideoCallHolder>(all), h => h.name == "videoCallHolder(Clone)");
                Until(() => { coachCall.Update(); return studentJoined && coachVideo(false)?.GetVideoTexture?.width == 320; });

                coach.Send(new JObject { ["messageId"] = 1800057, ["coachingID"] = id, ["coachID"] = 1, ["isVideoOff"] = true });
                coach.Send(new JObject { ["messageId"] = 1800056, ["coachingID"] = id, ["coachID"] = 1, ["mute"] = true });
                Until(() => coachVideo(false) == null && Shows("coach\n            videoOffIcon") && ((GameObject)Get(coachView(), "muteIcon")).activeSelf);
                coachCall.Dispose();
                Until(() => coachVideo(true) == null);
                coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = id, ["coachID"] = coach.PlayerId });
            }
        }

        [Fact]
        public void VideoPlaysPausesAndEnds()
        {
            Environment.SetEnvironmentVariable("UNITY_VIDEO_LENGTH", "3");
            try
            {
                using (SocketPlayer coach = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
                {
                    long id = StartSession(coach);
                    StartAs("bob@example.com", "bob12345");
                    Do("click LobbyController.SendPlayerCoachingJoin " + id);
                    Until(() => AtTable(id));
                    RunUntil(() => false, 1); // the table sets up its board

                    // a video question's YouTube address, as the board shows it
                    Do("click Board.SetVideoHolder https://www.youtube.com/watch?v=YB32XYVBvao");
                    Until(() => Shows("videoTotalTime [Text: \"00:03\"]") && Shows("videoTimeDisplay [Text: \"00:01\"]"));
                    Do("click CustomVideoPlayer.OnPlayButton");
                    UnityEngine.Video.VideoPlayer player = Object.FindObjectOfType<UnityEngine.Video.VideoPlayer>();
                    double paused = player.time;
                    RunUntil(() => false, 1);
                    Assert.Equal(paused, player.time);
                    Do("click CustomVideoPlayer.OnPlayButton");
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
                long id = StartSession(coach);
                StartAs("bob@example.com", "bob12345");
                Do("click LobbyController.SendPlayerCoachingJoin " + id);
                Until(() => AtTable(id));
                RunUntil(() => false, 1); // the table sets up its board
                carol.Send(new JObject { ["messageId"] = 1800012, ["coachingID"] = id });
                coach.Send(new JObject { ["messageId"] = 1800055, ["coachingID"] = id, ["topic"] = "Members only" });
                Until(() => Shows("puzzleQuestionText [Text: \"Members only\"]"));
                Assert.DoesNotContain(carol.Received, m => (int)m["messageId"] == 1800013 || (int)m["messageId"] == 1800055);
                coach.Send(new JObject { ["messageId"] = 1800049, ["coachingID"] = id, ["coachID"] = coach.PlayerId });
            }
        }

        // the coach creates a session that starts now for Bob, and joins it
        private static long StartSession(SocketPlayer coach)
        {
            coach.Send(new JObject { ["messageId"] = 1800004, ["topic"] = "Live Session", ["scheduledTime"] = "", ["timeDuration"] = 3600000,
                ["invitedPlayers"] = new JArray(2), ["coachList"] = new JArray() });
            long coachingID = (long)coach.WaitFor(1800005)["coachingItem"]["coachingID"];
            coach.Send(new JObject { ["messageId"] = 1800012, ["coachingID"] = coachingID });
            coach.WaitFor(1800013, m => (long)m["coachingItem"]["coachingID"] == coachingID);
            return coachingID;
        }

        private static bool AtTable(long coachingID)
        {
            return BaseController.Instance is GameTableController table && table.CoachingID == coachingID;
        }

        private static void Until(Func<bool> done)
        {
            Assert.True(RunUntil(done), Host.Program.Show());
        }

        // picks the values on the date selection's scrollers, as the user scrolls them
        private static void Select(string scrollers, params string[] values)
        {
            ThreeRangeSelectionPrefab range = Array.Find(Object.FindObjectsOfType<ThreeRangeSelectionPrefab>(), r => r.name == scrollers);
            range.SetSelection(values[0], values[1], values[2]);
        }
    }
}
