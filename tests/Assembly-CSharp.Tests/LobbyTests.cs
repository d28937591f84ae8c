/*
 * Drives the lobby screens end to end through the JobTests base. Each test starts the program,
 * usually with launch data that logs in by itself, then advances frames with RunUntil and acts on
 * the UI with Do commands such as "click Type.Method" or "type Type.field text". It asserts on
 * what the rendered screen shows, on locally stored values, or on lines the game server process
 * logged into Server.Received. Those log lines start with "<- " for what the client sent and "-> "
 * for what the server answered. Stored data and GlobalData carry over between Start calls unless a
 * test asks for a fresh data folder. A few tests run a private server process with changed app
 * versions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The lobby's jobs, run from the program's start.</summary>
    public class LobbyTests : JobTests
    {
        /// <summary>
        /// The shared server fixture is passed to the base, which exposes it as Server for the log
        /// checks below.
        /// </summary>
        public LobbyTests(GameServerFixture server) : base(server)
        {
        }

        private void LogInToLobby(string loginId, string password)
        {
            // Credentials go in as launch data fragments, so the program logs in at start without
            // anything typed into the login view.
            StartInLobby("&u=" + loginId + "&p=" + password);
        }

        // a new player, whose profile is not filled yet
        private void RegisterNewPlayer()
        {
            // A fresh data folder drops any saved login, so Start ends at the login view; Register
            // then creates an account whose profile details are still empty.
            TestSetup.UseFreshDataFolder();
            Start();
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null));
            Register();
            Assert.True(RunUntil(InLobby));
        }

        /// <summary>
        /// Advances a fixed number of frames with no condition; tests call it right after a popup
        /// first appears, before clicking inside it.
        /// </summary>
        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                StandIn.RunFrame();
            }
        }

        /// <summary>
        /// The item is a MenuPopUp method, so the menu popup must exist before it can be clicked.
        /// </summary>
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
            // Two frames pass between the settings popup appearing and the toggle being clicked.
            Frames(2);
            Do("click Settings.NotificationClicked");
            // The flag is already stored when the click returns, so it is read without running any
            // frames.
            Assert.False(LocalStorageUtils.getBooleanValue("notification on/off"));
            // The change must also reach the server as a message carrying notification false.
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.Contains("\"notification\":false"))));

            // Logging in again reloads the lobby; the flag must still read false afterwards.
            LogInToLobby("carol@example.com", "carol123");
            Assert.False(LocalStorageUtils.getBooleanValue("notification on/off"));
        }

        [Fact]
        public void TemporaryPasswordMustBeChangedAtLoginAndNewOneLogsIn()
        {
            TestSetup.UseFreshDataFolder();
            // Launch data with a temporary password leads to the update-password popup instead of
            // the lobby.
            Start("&u=erin@example.com&p=tempo1");
            Assert.True(RunUntil(() => Object.FindObjectOfType<UpdatePasswordPopup>() != null));
            Frames(2);
            // A three-character password is refused with the minimum-length message, and the popup
            // stays so the fields can be retyped.
            Do("type UpdatePasswordPopup.newPassword abc");
            Do("type UpdatePasswordPopup.confirmPassword abc");
            Do("click UpdatePasswordPopup.OnUpdateClick");
            Assert.True(RunUntil(() => Shows(UserMessageConstants.MINIMUM_PASSWORD_LENGTH_ERROR)));
            Do("click InformationPopup.hidePopup");
            // Waiting for the message popup to close makes the next typing reach the update popup.
            Assert.True(RunUntil(() => Object.FindObjectOfType<InformationPopup>() == null));
            Do("type UpdatePasswordPopup.newPassword newpass1");
            Do("type UpdatePasswordPopup.confirmPassword newpass1");
            Do("click UpdatePasswordPopup.OnUpdateClick");
            Assert.True(RunUntil(() => Shows("Password changed successfully !!")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(InLobby));

            // The new password must log in straight through, with no update popup.
            LogInToLobby("erin@example.com", "newpass1");
            Assert.Null(Object.FindObjectOfType<UpdatePasswordPopup>());
        }

        [Fact]
        public void OwnProfileShowsFilledProfileAndUnfilledOneOpensEditForm()
        {
            LogInToLobby("alice@example.com", "alice123");
            OpenMenu("OnProfileClick");
            // A filled profile opens the view popup, whose address line shows city and state
            // joined by a comma, and not the edit form.
            Assert.True(RunUntil(() => Shows("userAddress [Text: \"Bengaluru, Karnataka\"]")));
            Assert.Null(Object.FindObjectOfType<PlayerProfilePopup>());
            Assert.True(Shows("userAge [Text: \"Age :  "));
            // The rating tile shows the game type, then the rating in parentheses on a second
            // line.
            Assert.True(Shows("vertexText1 [Text: \"Blitz\n(1900)\"]"));

            // In the same test, a newly registered player with an empty profile gets the edit
            // popup opened by itself instead.
            RegisterNewPlayer();
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() != null));
            Assert.Null(Object.FindObjectOfType<ProfileViewPopUp>());
        }

        [Fact]
        public void EditedProfileIsSavedAndShownAndGenderIsRequired()
        {
            RegisterNewPlayer();
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() != null));
            // Birth date and city are filled, but save is tried with no gender first and must be
            // refused with the gender message.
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
            // ListSelectionItem[2] is the third entry of the state list; its state is the one the
            // address check at the end expects.
            Do("click ListSelectionItem[2].OnSelect");
            // A short, dash-broken number is refused as an invalid mobile number; the ten-digit
            // one after it is accepted.
            Do("type PlayerProfilePopup.mobile1 900-000-00");
            Do("click PlayerProfilePopup.OnSaveClick");
            Assert.True(RunUntil(() => Shows("Please enter a valid Mobile Number")));
            Do("click InformationPopup.hidePopup");
            Do("type PlayerProfilePopup.mobile1 9876543210");
            Do("click PlayerProfilePopup.OnSaveClick");
            // A successful save either removes the popup or leaves it closed, so both outcomes
            // count.
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() == null || !Object.FindObjectOfType<PlayerProfilePopup>().IsOpen));

            OpenMenu("OnProfileClick");
            // Reopening the profile shows the saved city with the chosen state.
            Assert.True(RunUntil(() => Shows("userAddress [Text: \"Mysuru, Tamil Nadu\"]")));
        }

        [Fact]
        public void GalleryPictureIsCroppedUploadedAndShownAtNextLogin()
        {
            // A unique temp folder holds a 320x240 PNG. The same folder serves as the gallery pick
            // and as the storage root of the local S3 server, so the upload lands inside it.
            string folder = Path.Combine(Path.GetTempPath(), "chessera-s3-" + Guid.NewGuid().ToString("N"));
            string photo = Path.Combine(folder, "photo.png");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(photo, new Texture2D(320, 240).EncodeToPNG());
            // The server is disposed at the end of the using block, after the finally below has
            // cleared what points at it.
            using (LocalS3.LocalS3Server s3 = new LocalS3.LocalS3Server(folder, 0))
            {
                s3.Start();
                // The app's S3 client is sent to the local server through this variable, and the
                // gallery pick returns the PNG through DialogPath.
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", s3.Endpoint);
                UtilsLayer.DialogPath = photo;
                try
                {
                    LogInToLobby("alice@example.com", "alice123");
                    OpenMenu("OnProfileClick");
                    Assert.True(RunUntil(() => Object.FindObjectOfType<ProfileViewPopUp>() != null));
                    Do("click ProfileViewPopUp.OnImageClick");
                    Do("click PlayerProfilePopup.onProfileImageClicked");
                    Do("click UploadImagePopUp.onGalleryUploadClicked");
                    Do("click ImageCropper.OnCropClick");
                    Do("click PlayerProfilePopup.OnSaveClick");
                    // The expected object path inside the folder; the file name 1.png matches the
                    // id of the player logged in here.
                    string stored = Path.Combine(folder, "chessera-images", "ProfilePics", "Uploaded", "1.png");
                    // The upload runs outside the frame loop, so the file is polled for up to
                    // 20000 ms.
                    Assert.True(TestSetup.WaitFor(() => File.Exists(stored), 20000));

                    // Start without launch data uses the saved login; the menu's private
                    // profilePic field is then read by reflection to inspect its sprite.
                    Start();
                    Assert.True(RunUntil(InLobby));
                    Do("click MenuBar.OnMenuButtonClick");
                    Assert.True(RunUntil(() => Object.FindObjectOfType<MenuPopUp>() != null));
                    Image picture = (Image)typeof(MenuPopUp).GetField("profilePic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<MenuPopUp>());
                    // A sprite 200 pixels wide must appear, not one at the 320-pixel width of the
                    // source file.
                    Assert.True(RunUntil(() => picture.sprite != null && picture.sprite.texture.width == 200));
                }
                finally
                {
                    // Both values are cleared in finally, so later tests neither send to this
                    // server nor reuse this file.
                    Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
                    UtilsLayer.DialogPath = null;
                }
            }
        }

        [Fact]
        public void ProgressShowsHomeworkBarsAndRatingLinesAndAsksAgainForOtherDays()
        {
            LogInToLobby("alice@example.com", "alice123");
            OpenMenu("OnProfileClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<ProfileViewPopUp>() != null));
            Do("click ProfileViewPopUp.OnProgressClick");
            // The homework bars show time per activity as hours and minutes.
            Assert.True(RunUntil(() => Shows("barDataTextInside [Text: \"Games : 01h 30m\"]")));
            Do("click ProgressViewPopup.OnRatingProgressClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<LineChart>() != null && Shows("lineDataText [Text: \"1850\"]")));
            // Picking day range 1 must send a new progress request whose dayEnd is 30.
            Do("click ProgressViewPopup.OnDayRangeSelect 1");
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.Contains("\"dayEnd\":30"))));
        }

        [Fact]
        public void HomeworkOfTheDayIsUpdatedFromProgressAndUnchangedOneIsRefused()
        {
            LogInToLobby("bob@example.com", "bob12345");
            OpenMenu("OnProfileClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<ProfileViewPopUp>() != null));
            Do("click ProfileViewPopUp.OnProgressClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<ProgressViewPopup>() != null));
            Do("click ProgressViewPopup.OnAddProgressClick");
            Assert.True(RunUntil(() => Shows("itemName [Text: \"Opening study\"]")));
            // Updating with nothing edited is refused with the no-changes message, and the test
            // waits for that message to be gone before editing.
            Do("click AddProgressPopup.OnUpdateMyDataClick");
            Assert.True(RunUntil(() => Shows("There are no changes to update.")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(() => !Shows("There are no changes to update.")));
            // Typing with no text empties the first item's play count before a new description is
            // entered.
            Do("type HomeworkItemView[0].playCount");
            Do("type HomeworkItemView[0].description Knight forks");
            Do("click AddProgressPopup.OnUpdateMyDataClick");
            Assert.True(RunUntil(() => Shows("Your homework has been updated successfully.")));

            Do("click ProgressViewPopup.OnAddProgressClick");
            // Reopening the add-progress popup shows the saved description in the first item.
            Assert.True(RunUntil(() => Shows("description [InputField: \"Knight forks\"]")));
        }

        [Fact]
        public void AcademiesListsBothOfAlicesAndSwitchReloadsLobbyWithTheOther()
        {
            LogInToLobby("alice@example.com", "alice123");
            // The lobby header first shows the current academy. The stored institutions response
            // must arrive before the academies menu can list both.
            Assert.True(RunUntil(() => Shows("LogoAndName(Clone)\n      academyName [Text: \"ChessEra Academy\"]")));
            Assert.True(RunUntil(() => GlobalData.Instance.GetStoredSocketMessage<Messages.MyInstitutionsResponse>() != null));
            OpenMenu("OnAcademiesClick");
            Assert.True(RunUntil(() => Shows("academyName [Text: \"Knights Chess Club\"]")));
            // AcademyView[1] is the second academy; switching to it asks for confirmation first.
            Do("click AcademyView[1].OnSwitchClick");
            try
            {
                Do("click ConfirmationPopup.OnYesClick");
                Assert.True(RunUntil(() => InLobby() && Shows("LogoAndName(Clone)\n      academyName [Text: \"Knights Chess Club\"]")));
                // The switch reloads the lobby with the other academy's header, and its id 2
                // becomes the current institution.
                Assert.Equal(2, GlobalData.Instance.CurrentInstitutionID);
            }
            finally
            {
                // a new process starts with no institution chosen (GlobalData outlives Start here)
                GlobalData.Instance.CurrentInstitution = null;
            }
        }

        [Fact]
        public void LeaderboardRanksTheGroupsPlayersByRating()
        {
            LogInToLobby("bob@example.com", "bob12345");
            OpenMenu("OnLeaderboardClick");
            Assert.True(RunUntil(() => Shows("headerText [Text: \"Leaderboard\"]")));
            // The screen is captured once and checked for each rank in order of rating, highest
            // first, with name and, for the top two, rating in parentheses.
            string screen = Host.Program.Show();
            Assert.Contains("rankText [Text: \"1.\"]\n              nameText [Text: \"Dave Coach\"]\n              ratingText [Text: \"(1900)\"]", screen);
            Assert.Contains("rankText [Text: \"2.\"]\n              nameText [Text: \"Alice Coach\"]\n              ratingText [Text: \"(1790)\"]", screen);
            Assert.Contains("rankText [Text: \"3.\"]\n              nameText [Text: \"Carol Student\"]", screen);
            Assert.Contains("rankText [Text: \"4.\"]\n              nameText [Text: \"Bob Student\"]", screen);
        }

        [Fact]
        public void SeasonEndShowsPreviousSeasonsRankingOnceAndSavesCurrentSeason()
        {
            TestSetup.UseFreshDataFolder();
            // An older season id stored before start makes the lobby open the season details at
            // login.
            LocalStorageUtils.storeLocally("SeasonID", 1L);
            Start("&u=bob@example.com&p=bob12345");
            Assert.True(RunUntil(() => Shows("headerText [Text: \"Season Details\"]")));
            // The details show the previous season's ranking, and the stored id moves on to 2, the
            // current season.
            Assert.Contains("rankText [Text: \"2.\"]\n              nameText [Text: \"Carol Student\"]\n              ratingText [Text: \"(1450)\"]", Host.Program.Show());
            Assert.Equal(2L, LocalStorageUtils.getLongValue("SeasonID"));
        }

        [Fact]
        public void RateUsNeedsStarsAndKeepsTheRatingForNextTime()
        {
            LogInToLobby("carol@example.com", "carol123");
            OpenMenu("OnRateUs");
            Assert.True(RunUntil(() => Object.FindObjectOfType<RatingPopup>() != null));
            Frames(2);
            // Submitting with no stars chosen is refused with a message; Very Good then sends a
            // rating of 4.
            Do("click RatingPopup.OnSubmitClick");
            Assert.True(RunUntil(() => Shows("messageText [Text: \"Please choose a rating\"]")));
            Do("click RatingPopup.OnVeryGoodClick");
            Do("click RatingPopup.OnSubmitClick");
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.StartsWith("<- ") && l.Contains("\"myRating\":4"))));

            // Opening the popup again must bring an answer from the server that carries the stored
            // rating 4.
            OpenMenu("OnRateUs");
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.StartsWith("-> ") && l.Contains("\"messageId\":1100072,\"myRating\":4"))));
        }

        [Fact]
        public void CoachFetchesAddsAndRemovesAStudent()
        {
            LogInToLobby("alice@example.com", "alice123");
            OpenMenu("OnMembersClick");
            // The members tab lists the student with an ADD button.
            Assert.True(RunUntil(() => Shows("nameText [Text: \"Bob Student\"]") && Shows("addButtonText [Text: \"ADD\"]")));
            // the coaches' tab lists the coaches only
            Do("click UserListPopup.SelectedCoaches");
            Assert.True(RunUntil(() => Shows("nameText [Text: \"Dave Coach\"]") && !Shows("nameText [Text: \"Bob Student\"]")));
            Do("click UserListPopup.SelectedMembers");
            Assert.True(RunUntil(() => !Shows("nameText [Text: \"Dave Coach\"]")));
            Do("click UserListPopup.OnAddUsers");
            // A malformed address is refused before anything is fetched.
            Do("type FetchUserDetailsPopup.inputField bad@mail");
            Do("click FetchUserDetailsPopup.OnFetchClick");
            Assert.True(RunUntil(() => Shows("Please enter a valid Email Address")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(() => Object.FindObjectOfType<InformationPopup>() == null));
            Do("type FetchUserDetailsPopup.inputField bob@example.com");
            Do("click FetchUserDetailsPopup.OnFetchClick");
            // Fetching an existing member is refused with the already-a-member message, and the
            // fetch popup closes with it.
            Assert.True(RunUntil(() => Shows("User 'bob@example.com' is already a member of 'ChessEra Academy'")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(() => !Shows("is already a member") && Object.FindObjectOfType<FetchUserDetailsPopup>() == null));

            // Six random hex characters give an address no earlier run has added, since the server
            // keeps added users while it runs.
            string email = "kid" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
            Do("click UserListPopup.OnAddUsers");
            Do("type FetchUserDetailsPopup.inputField " + email);
            Do("click FetchUserDetailsPopup.OnFetchClick");
            // An unknown address opens the profile form for a new student, with the email already
            // filled in.
            Assert.True(RunUntil(() => Shows("email [InputField: \"" + email + "\"]")));
            Do("type PlayerProfilePopup.playerName New Kid");
            Do("tick maleButton");
            Do("click PlayerProfilePopup.OnAddStudentClick");
            Assert.True(RunUntil(() => Shows("User 'New Kid' has been added successfully to 'ChessEra Academy'.") && Shows("nameText [Text: \"New Kid\"]")));
            // The new member must also appear in the default chat group kept in the local SQL
            // store.
            Assert.True(RunUntil(() => SQLConnection.Instance.GetDefaultChatGroup().membersList.Any(m => m.name == "New Kid")));

            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(() => Object.FindObjectOfType<PlayerProfilePopup>() == null));
            // Searching for the name leaves one link, which opens the member's profile with a
            // remove button.
            Do("click UserListPopup.OnSearch New Kid");
            Do("click UserLinkPrefab.OnClick");
            Assert.True(RunUntil(() => Shows("playerName [InputField: \"New Kid\"]") && Shows("removeUserButton")));
            Do("click PlayerProfilePopup.OnRemoveUserClick");
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => !Shows("nameText [Text: \"New Kid\"]")));
            // After the removal is confirmed, the name leaves both the list and the local chat
            // group.
            Assert.True(RunUntil(() => SQLConnection.Instance.GetDefaultChatGroup().membersList.All(m => m.name != "New Kid")));
        }

        [Fact]
        public void SupportRequestIsPostedToTheAdminModuleOfTheLaunchData()
        {
            // The admin module is addressed at the port after the game server's; the POST is
            // checked in the same process's log, so that process serves it.
            StartInLobby("&adminServer=127.0.0.1:" + (Server.Port + 1) + "&u=bob@example.com&p=bob12345");
            OpenMenu("OnSupportClick");
            Assert.True(RunUntil(() => Object.FindObjectOfType<SupportPopup>() != null));
            Do("type SupportPopup.mobile 9000000002");
            Do("type SupportPopup.description The clock froze.");
            Do("click SupportPopup.OnSendClick");
            // Sending without a subject is refused; only a request with a subject is sent.
            Assert.True(RunUntil(() => Shows("Please enter a Subject for the Support.")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(() => Object.FindObjectOfType<InformationPopup>() == null));
            Do("type SupportPopup.subject Clock problem");
            Do("click SupportPopup.OnSendClick");
            Assert.True(RunUntil(() => Shows("Your support request has been submitted successfully.")));
            // The POST must carry the logged-in player's id 2 and the typed subject.
            Assert.True(TestSetup.WaitFor(() => Server.Received.Any(l => l.StartsWith("<- POST /admin-module/sendSupport")
                && l.Contains("\"playerID\":2") && l.Contains("\"subject\":\"Clock problem\""))));
        }

        // a game server stand-in of its own, on data.json with the app versions given
        private static System.Diagnostics.Process StartServer(string appVersions, out int port)
        {
            // Writes a copy of data.json with appVersions replaced to a temp file and frees a
            // loopback port by binding to port 0 and releasing it. It then starts the server DLL
            // with both and returns once a TCP connection succeeds, within 20000 ms.
            string dll = typeof(GameServer.Program).Assembly.Location;
            string dataFile = Path.Combine(Path.GetTempPath(), "chessera-data-" + Guid.NewGuid().ToString("N") + ".json");
            Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(dll), "data.json")));
            data["appVersions"] = Newtonsoft.Json.Linq.JObject.Parse(appVersions);
            File.WriteAllText(dataFile, data.ToString());
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            System.Diagnostics.Process server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", dll + " " + port + " " + dataFile) { RedirectStandardOutput = true });
            // Output has no handler here, but reading it keeps the redirected pipe drained.
            server.BeginOutputReadLine();
            // An out parameter cannot be captured by a lambda, so its value is copied into a local
            // first.
            int serverPort = port;
            Assert.True(TestSetup.WaitFor(() => { try { new System.Net.Sockets.TcpClient("127.0.0.1", serverPort).Close(); return true; } catch (Exception) { return false; } }, 20000));
            return server;
        }

        [Fact]
        public void OlderAppGetsTheUpdateForcedOrOptionally()
        {
            int port;
            // Latest 1.1 with minimum 1.0 makes the update optional: the popup offers Later, and
            // the lobby opens after it.
            using (System.Diagnostics.Process optional = StartServer("{ \"latest\": \"1.1\", \"minimum\": \"1.0\" }", out port))
            {
                try
                {
                    TestSetup.UseFreshDataFolder();
                    Start("&port=" + port + "&u=bob@example.com&p=bob12345");
                    Assert.True(RunUntil(() => Object.FindObjectOfType<AppUpdatePopup>() != null));
                    // With the short limit of 2 the lobby must not open while the popup waits.
                    Assert.False(RunUntil(InLobby, 2));
                    Assert.True(Shows("Version 1.1 of Chess Era is available."));
                    Do("click AppUpdatePopup.OnLaterClick");
                    Assert.True(RunUntil(InLobby));
                }
                finally
                {
                    // Killing in finally keeps the extra server from outliving a failed assertion.
                    optional.Kill();
                }
            }
            // Minimum 1.1 forces the update: the popup asks to update before continuing, and login
            // stops.
            using (System.Diagnostics.Process forced = StartServer("{ \"latest\": \"1.1\", \"minimum\": \"1.1\" }", out port))
            {
                TextWriter error = Console.Error;
                StringWriter log = new StringWriter();
                try
                {
                    TestSetup.UseFreshDataFolder();
                    Start("&port=" + port + "&u=bob@example.com&p=bob12345");
                    Assert.True(RunUntil(() => Shows("Version 1.1 of Chess Era is available. Please update to continue.")));
                    Assert.False(RunUntil(InLobby, 2));
                    Assert.False(LoginHandler.Instance.IsLoginRunning);
                    // Console.Error is swapped for a StringWriter and Unity logging turned on, so
                    // the OpenURL line from the update button can be read. Both are restored in
                    // finally.
                    Console.SetError(log);
                    UnityEngine.Debug.unityLogger.logEnabled = true;
                    Do("click AppUpdatePopup.OnUpdateClick");
                    Assert.Contains("OpenURL: http://127.0.0.1/chessera/store", log.ToString());
                }
                finally
                {
                    Console.SetError(error);
                    UnityEngine.Debug.unityLogger.logEnabled = false;
                    forced.Kill();
                }
            }
        }
    }
}
