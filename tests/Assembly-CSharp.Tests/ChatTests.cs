using System;
using System.Linq;
using Messages;
using Newtonsoft.Json.Linq;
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
            // BaseController.Instance is the current scene's controller, so this gives null until
            // the chat scene is up and while any other scene is showing.
            return BaseController.Instance is ChatController chat ? chat.CurrentChatGroup : null;
        }

        private void OpenChat(string launchData)
        {
            StartInLobby(launchData);
            // the chats of the login arrive in the lobby: the chat button counts the unread ones
            Assert.True(RunUntil(() => !Shows("chatNotifText [Text: \"\"]")));
            // Clicking only after the counter has a value means the lobby has already handled the
            // login's chats when the chat scene opens.
            Do("click LobbyBottomButtons.OnChatButtonClick");
            Assert.True(RunUntil(() => Open() != null));
        }

        /// <summary>The lines that Show gives for the chat list's row of that group.</summary>
        private static string Row(string groupName)
        {
            string[] lines = Host.Program.Show().Split('\n');
            // Only lines indented at least ten spaces count, so the same group name at a shallower
            // level of the tree is not taken for a list row.
            int name = Array.FindIndex(lines, l => l.Contains("groupNameText [Text: \"" + groupName + "\"]") && l.StartsWith("          "));
            // The row runs from its name line for as long as lines stay indented ten spaces or
            // more. No row gives "", which the exit test uses to show a group is gone.
            return name < 0 ? "" : string.Join("\n", lines.Skip(name).TakeWhile(l => l.StartsWith("          ")));
        }

        [Fact]
        public void ChatListShowsEachGroupsLastMessageAndUnreadCount()
        {
            // The login goes in as launch data in the same query form the program reads at its
            // start.
            OpenChat("&u=alice@example.com&p=alice123");
            string academy = Row("ChessEra Academy");
            // These values come from the chats seeded in the server fixture, so changing that seed
            // changes these expectations.
            Assert.Contains("lastChatText [Text: \"Carol Student: Hello everyone\"]", academy);
            Assert.Contains("totalUnredMessagesText [Text: \"2\"]", academy);
            Assert.Contains("lastChatText [Text: \"", Row("Batch A"));
        }

        [Fact]
        public void MessageSentInAGroupReachesTheOtherMember()
        {
            // The second login stays connected for the whole test; disposing it logs it out before
            // the next test starts.
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                // Bob's message makes Batch A the latest group, the one the chat opens on
                bob.Send(new JObject { ["messageId"] = 1200002, ["groupId"] = 2, ["message"] = "Morning coach" });
                // Waiting for the relayed copy means the server holds the message before the
                // program logs in, so this group is the latest in the login's list.
                bob.WaitFor(1200001, m => (string)m["message"] == "Morning coach");
                OpenChat("&u=alice@example.com&p=alice123");
                Assert.Equal(2, Open().groupId);

                // The first click is made with an empty input, and the check below requires that
                // it sent nothing.
                Do("click SingleChatListWindow.OnSendChatButtonClick");
                Do("type SingleChatListWindow.chatInput See you at six");
                Do("click SingleChatListWindow.OnSendChatButtonClick");
                JObject chat = bob.WaitFor(1200001, m => (string)m["message"] == "See you at six");
                // The owner is the program's logged-in user, not the socket that received the
                // message.
                Assert.Equal(1, (long)chat["chatOwner"]["playerId"]);
                // Only lines starting with "<- " are searched for an empty message field.
                Assert.DoesNotContain(Server.Received.ToArray(), l => l.StartsWith("<- ") && l.Contains("\"message\":\"\""));

                // This reply arrives while the group is already open, so it has to appear without
                // reopening the group.
                bob.Send(new JObject { ["messageId"] = 1200002, ["groupId"] = 2, ["message"] = "Fine" });
                Assert.True(RunUntil(() => Shows("messageText [Text: \"Fine\"]")));
            }
        }

        [Fact]
        public void OneToOneChatWithAGroupMemberSendsAndReceives()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            using (SocketPlayer dave = new SocketPlayer(Server.Port, "dave@example.com", "dave1234"))
            {
                OpenChat("&u=alice@example.com&p=alice123");
                Do("click ChatHeaderSingleChat.OnGroupInfoClicked");
                Do("click ChatGroupMemberInfo.ClickedOnMember");
                Assert.True(RunUntil(() => Shows("userName [Text: \"Bob Student\"]")));
                Do("click ChatUserMenuPopup.OnMessageUser");
                // Messaging a member from the member popup opens a one-to-one group rather than
                // the group it was chosen from.
                Assert.True(RunUntil(() => Open() != null && Open().isSingleUser));
                Assert.Contains("groupNameText [Text: \"Bob Student\"]", Host.Program.Show());

                long groupId = Open().groupId;
                // The other member hears of the new group as one-to-one before any message has
                // been sent in it.
                Assert.True((bool)bob.WaitFor(1200005, m => (long)m["groupId"] == groupId)["isSingleUser"]);
                Do("type SingleChatListWindow.chatInput Hi Bob");
                Do("click SingleChatListWindow.OnSendChatButtonClick");
                bob.WaitFor(1200001, m => (long)m["groupId"] == groupId && (string)m["message"] == "Hi Bob");
                bob.Send(new JObject { ["messageId"] = 1200002, ["groupId"] = groupId, ["message"] = "Hi coach" });
                Assert.True(RunUntil(() => Shows("messageText [Text: \"Hi coach\"]")));

                // Dave starts one with Alice: she opens its new row and her reply reaches him
                dave.Send(new JObject { ["messageId"] = 1200017, ["recepientId"] = 1, ["institutionId"] = 1 });
                // The group id is known only from what the starter's socket receives, so it is
                // read from there.
                long daveGroupId = (long)dave.WaitFor(1200005, m => (bool)m["isSingleUser"])["groupId"];
                Assert.True(RunUntil(() => Row("Dave Coach") != ""));
                // The test relies on the new row being the first clone in the list, and the next
                // assertion checks that it opened that group.
                Do("click ChatGroupRow(Clone)[0].OnChatGroupClick");
                Assert.True(RunUntil(() => Open().groupId == daveGroupId));
                Do("type SingleChatListWindow.chatInput Hi Dave");
                Do("click SingleChatListWindow.OnSendChatButtonClick");
                dave.WaitFor(1200001, m => (long)m["groupId"] == daveGroupId && (string)m["message"] == "Hi Dave");
            }
        }

        [Fact]
        public void CoachCreatesAGroupAndAddsParticipants()
        {
            using (SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345"))
            {
                OpenChat("&u=alice@example.com&p=alice123");
                Do("click ChatHeaderGroups.OnMenuButtonClicked");
                Do("click ChatMenuPopup.OnNewGroup");
                Do("type CreateGroupPopup.groupName Tiny");
                Do("click CreateGroupPopup.OnCreateClick");
                // "Tiny" must be refused. The popup has to be hidden before the name can be typed
                // again.
                Assert.True(RunUntil(() => Shows("headerText [Text: \"Invalid Group Name\"]")));
                Do("click InformationPopup.hidePopup");
                Do("type CreateGroupPopup.groupName Endgame Club");
                Do("click CreateGroupPopup.OnCreateClick");

                // the new group has its creator only: the chat asks for participants
                Assert.True(RunUntil(() => Open() != null && Open().groupName == "Endgame Club" && Shows("groupName [Text: \"Bob Student\"]")));
                // Adding with nothing selected must warn and add no one.
                Do("click AddParticipantsPopup.OnAddButtonClick");
                Assert.True(RunUntil(() => Shows("Please select one or more members to add")));
                Do("click InformationPopup.hidePopup");
                Do("click GroupSelectionRow.OnRowClick");
                Do("click AddParticipantsPopup.OnAddButtonClick");
                Assert.True(RunUntil(() => Row("Endgame Club").Contains("lastChatText [Text: \"Alice Coach added Bob Student\"]")));
                // Player 2 is the student login held open above. It has to receive the group with
                // itself listed among the members.
                bob.WaitFor(1200005, m => (string)m["groupName"] == "Endgame Club" && m["membersList"].Any(p => (long)p["playerId"] == 2));
            }
        }

        [Fact]
        public void AdminMakesAMemberAdminRemovesAnotherAndExitsTheGroup()
        {
            long groupId;
            using (SocketPlayer alice = new SocketPlayer(Server.Port, "alice@example.com", "alice123"))
            {
                alice.Send(new JObject { ["messageId"] = 1200018, ["institutionId"] = 1, ["groupName"] = "Study Circle" });
                groupId = (long)alice.WaitFor(1200005, m => (string)m["groupName"] == "Study Circle")["groupId"];
                alice.Send(new JObject { ["messageId"] = 1200012, ["groupId"] = groupId, ["userIdList"] = new JArray(2, 3) });
                // Waiting for three members, the creator plus the two added, ensures the group is
                // complete before the program logs in.
                alice.WaitFor(1200005, m => (long)m["groupId"] == groupId && m["membersList"].Count() == 3);
            }
            OpenChat("&u=alice@example.com&p=alice123");
            Assert.Equal(groupId, Open().groupId);
            Do("click ChatHeaderSingleChat.OnGroupInfoClicked");
            Assert.True(RunUntil(() => Shows("totalMembersText [Text: \"(3 Participants)\"]") && Shows("memberName [Text: \"Carol Student\"]")));

            // Member row 0 is player 2, the one the admin list is checked for. Row 1 is then the
            // member who gets removed.
            Do("click memberInfo(Clone)[0].ClickedOnMember");
            Do("click ChatUserMenuPopup.OnAdminHandler");
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => Open().adminList.Contains(2)));

            Do("click memberInfo(Clone)[1].ClickedOnMember");
            Do("click ChatUserMenuPopup.OnRemoveUser");
            Assert.True(RunUntil(() => Shows("Remove 'Carol Student' from 'Study Circle'?")));
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => Open().membersList.Count == 2 && Shows("totalMembersText [Text: \"(2 Participants)\"]")));

            Do("click ChatGroupInfoView.OnExitGroupClicked");
            Assert.True(RunUntil(() => Shows("Exit from 'Study Circle'?")));
            Do("click ConfirmationPopup.OnYesClick");
            // Leaving drops the group's row and opens some other group.
            Assert.True(RunUntil(() => Row("Study Circle") == "" && Open() != null && Open().groupId != groupId));
        }

        [Fact]
        public void AfterARestartTheListAndMessagesComeFromThePlayersDatabase()
        {
            OpenChat("&u=alice@example.com&p=alice123");
            string groupName = Open().groupName;
            Do("type SingleChatListWindow.chatInput Kept for later");
            Do("click SingleChatListWindow.OnSendChatButtonClick");
            Assert.True(RunUntil(() => Row(groupName).Contains("Alice Coach: Kept for later")));

            // the saved player logs in by himself; the login's chats, known already, are handled in the lobby (a
            // second of frames) and the chat scene builds its list from the database
            Func<int> chatLists = () => Server.Received.Count(l => l.StartsWith("-> ") && l.Contains("\"messageId\":1200003"));
            int before = chatLists();
            Start();
            Assert.True(RunUntil(() => InLobby() && chatLists() > before));
            RunUntil(() => false, 1);
            Do("click LobbyBottomButtons.OnChatButtonClick");
            Assert.True(RunUntil(() => Open() != null));
            Assert.Contains("lastChatText [Text: \"Alice Coach: Kept for later\"]", Row(groupName));
            Assert.Contains("messageText [Text: \"Kept for later\"]", Host.Program.Show());
        }
    }
}
