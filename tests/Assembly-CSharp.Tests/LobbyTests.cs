using System;
using System.Linq;
using CommonLib;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The lobby's jobs, run from the program's start.</summary>
    public class LobbyTests : JobTests
    {
        public LobbyTests(GameServerFixture server) : base(server)
        {
        }

        private void LogInToLobby(string loginId, string password)
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=" + loginId + "&p=" + password);
            Assert.True(RunUntil(InLobby));
        }

        // a new player, whose profile is not filled yet
        private string RegisterNewPlayer()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            string email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null));
            Do("click LoginView.OnRegisterButton");
            Do("type RegistrationView.loginId " + email);
            Do("type RegistrationView.password secret12");
            Do("type RegistrationView.confirmPassword secret12");
            Do("click RegistrationView.OnRegisterButton");
            Assert.True(RunUntil(InLobby));
            return email;
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                UnityEngine.StandIn.RunFrame();
            }
        }

        private void OpenMenu(string item)
        {
            Do("click MenuBar.OnMenuButtonClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<MenuPopUp>() != null));
            Do("click MenuPopUp." + item);
        }

        [Fact]
        public void NotificationSettingIsKeptByServerForNextLogin()
        {
            LogInToLobby("carol@example.com", "carol123");
            OpenMenu("OnSettingsClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<Settings>() != null));
            Frames(2);
            Do("click Settings.NotificationClicked");
            Assert.False(LocalStorageUtils.getBooleanValue("notification on/off"));
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.Contains("\"notification\":false"))));

            LogInToLobby("carol@example.com", "carol123");
            Assert.False(LocalStorageUtils.getBooleanValue("notification on/off"));
        }

        [Fact]
        public void TemporaryPasswordMustBeChangedAtLoginAndNewOneLogsIn()
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=dave@example.com&p=tempo1");
            Assert.True(RunUntil(() => Object.FindObjectOfType<UpdatePasswordPopup>() != null));
            Frames(2);
            Do("type UpdatePasswordPopup.newPassword abc");
            Do("type UpdatePasswordPopup.confirmPassword abc");
            Do("click UpdatePasswordPopup.OnUpdateClick");
            Assert.True(RunUntil(() => Shows(UserMessageConstants.MINIMUM_PASSWORD_LENGTH_ERROR)));
            Do("click InformationPopup.hidePopup");
            Do("type UpdatePasswordPopup.newPassword newpass1");
            Do("type UpdatePasswordPopup.confirmPassword newpass1");
            Do("click UpdatePasswordPopup.OnUpdateClick");
            Assert.True(RunUntil(() => Shows("Password changed successfully !!")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(InLobby));

            LogInToLobby("dave@example.com", "newpass1");
            Assert.Null(Object.FindObjectOfType<UpdatePasswordPopup>());
        }

        [Fact]
        public void OwnProfileShowsFilledProfileAndUnfilledOneOpensEditForm()
        {
            LogInToLobby("alice@example.com", "alice123");
            OpenMenu("OnProfileClick");
            Assert.True(RunUntil(() => Shows("userAddress [Text: \"Bengaluru, Karnataka\"]")));
            Assert.Null(Object.FindObjectOfType<PlayerProfilePopup>());
            Assert.True(Shows("userAge [Text: \"Age :  "));
            Assert.True(Shows("vertexText1 [Text: \"Blitz\n(1900)\"]"));

            RegisterNewPlayer();
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() != null));
            Assert.Null(Object.FindObjectOfType<ProfileViewPopUp>());
        }

        [Fact]
        public void EditedProfileIsSavedAndShownAndGenderIsRequired()
        {
            RegisterNewPlayer();
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() != null));
            Do("type PlayerProfilePopup.DOByear 2011");
            Do("type PlayerProfilePopup.DOBmonth Mar");
            Do("type PlayerProfilePopup.DOBday 05");
            Do("type PlayerProfilePopup.city Mysuru");
            Do("click PlayerProfilePopup.OnSaveClick");
            Assert.True(RunUntil(() => Shows("Please select the gender")));
            Do("click InformationPopup.hidePopup");
            Do("tick femaleButton");
            Do("click PlayerProfilePopup.OnStateSelection");
            Assert.True(RunUntil(() => Shows("Tamil Nadu")));
            Do("click ListSelectionItem[2].OnSelect");
            Do("click PlayerProfilePopup.OnSaveClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() == null || !Object.FindObjectOfType<PlayerProfilePopup>().IsOpen));

            OpenMenu("OnProfileClick");
            Assert.True(RunUntil(() => Shows("userAddress [Text: \"Mysuru, Tamil Nadu\"]")));
        }
    }
}
