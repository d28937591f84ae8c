using System;
using Newtonsoft.Json.Linq;
using Xunit;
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

            // the edit shows the saved values; delete asks first
            Array.Find(Object.FindObjectsOfType<CoachingItem>(), i => i.CoachingData.topic == "Endgame Basics").OnClick();
            Until(() => Shows("startsDateText [Text: \"05 Jun, " + (DateTime.Now.Year + 1) + " 10:30 AM\"]")
                && Shows("saveButtonText [Text: \"Save Session\"]") && Shows("titleText [InputField: \"Endgame Basics\"]"));
            Assert.All(Object.FindObjectsOfType<CoachingSelectingUserView>(), p => Assert.True(p.IsSelected));
            Do("click CreateCoachingPopup.OnCancelSessionClicked");
            Until(() => Shows("Are you sure you want to Cancel the Session of Endgame Basics?"));
            Do("click ConfirmationPopup.OnYesClick");
            Until(() => !Shows("Endgame Basics"));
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
