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
            Assert.True(RunUntil(InLobby));
        }

        [Fact]
        public void MySessionsListsCoachesSessionAndTellsWhenThereIsNone()
        {
            StartAs("alice@example.com", "alice123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Assert.True(RunUntil(() => Shows("title [Text: \"Opening Principles\"]")));

            // a coach with no session: the popup's message and the create popup; a student with none: a toast
            StartAs("dave@example.com", "dave1234");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Assert.True(RunUntil(() => Shows("You have not created any Online Coaching Session.") && Object.FindObjectOfType<CreateCoachingPopup>() != null));

            StartAs("carol@example.com", "carol123");
            Do("click LobbyController.RequestMyOnlineCoachingList");
            Assert.True(RunUntil(() => Shows("You have not been part of any Online Coaching Session.")));
            Assert.Null(Object.FindObjectOfType<CoachingListPopup>());
        }
    }
}
