using Messages;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The chat jobs, run from the program's start: the chat scene, its groups and messages, with the server stand-in.</summary>
    public class ChatTests : JobTests
    {
        public ChatTests(GameServerFixture server) : base(server)
        {
        }

        /// <summary>The group open in the chat scene, if any.</summary>
        private static ChatGroup Open()
        {
            return BaseController.Instance is ChatController chat ? chat.CurrentChatGroup : null;
        }

        private void OpenChat(string launchData)
        {
            TestSetup.UseFreshDataFolder();
            Start(launchData);
            // the chats of the login arrive in the lobby: the chat button counts the unread ones
            Assert.True(RunUntil(() => InLobby() && !Shows("chatNotifText [Text: \"\"]")));
            Do("click LobbyBottomButtons.OnChatButtonClick");
            Assert.True(RunUntil(() => Open() != null));
        }

        [Fact]
        public void MessagingAGroupMemberOpensTheOneToOneChat()
        {
            OpenChat("&u=alice@example.com&p=alice123");
            Do("click ChatHeaderSingleChat.OnGroupInfoClicked");
            Do("click ChatGroupMemberInfo.ClickedOnMember");
            Assert.True(RunUntil(() => Shows("userName [Text: \"Bob Student\"]")));
            Do("click ChatUserMenuPopup.OnMessageUser");
            Assert.True(RunUntil(() => Open() != null && Open().isSingleUser));
            Assert.Contains("groupNameText [Text: \"Bob Student\"]", Host.Program.Show());
        }
    }
}
