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
            RunUntil(() => false, 1);
            Do("click Settings.NotificationClicked");
            Assert.False(LocalStorageUtils.getBooleanValue("notification on/off"));
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.Contains("\"notification\":false"))));

            LogInToLobby("carol@example.com", "carol123");
            Assert.False(LocalStorageUtils.getBooleanValue("notification on/off"));
        }
    }
}
