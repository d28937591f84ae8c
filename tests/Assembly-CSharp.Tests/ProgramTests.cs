/*
 * Runs the login flow end to end against one game server process shared by the test class.
 * GameServerFixture starts it on a free loopback port with the bundled data.json. It queues every
 * line the process prints into Received, and on disposal kills it and waits for the client to see
 * the connection drop. Each test starts the program through JobTests, advances frames, and checks
 * the screen, the local storage and the logged server traffic.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CommonLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>The game server stand-in, started once for the program's jobs: a process on 127.0.0.1.</summary>
    public sealed class GameServerFixture : IDisposable
    {
        public readonly int Port;
        public readonly Process Server;
        /// <summary>
        /// Holds the server's non-null output lines in arrival order; a concurrent queue, since the
        /// output event fires on another thread.
        /// </summary>
        public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

        public GameServerFixture()
        {
            // Binding to port 0 and stopping again yields a free loopback port for the server.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dll = typeof(GameServer.Program).Assembly.Location;
            // UseShellExecute false is required for redirected output, and ArgumentList passes the
            // DLL, port and data file as separate arguments.
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(dll);
            start.ArgumentList.Add(Port.ToString());
            start.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(dll), "data.json"));
            Server = Process.Start(start);
            // The handler is attached before reading starts, so no line is missed.
            Server.OutputDataReceived += (sender, e) => { if (e.Data != null) Received.Enqueue(e.Data); };
            Server.BeginOutputReadLine();
            // The first printed line is taken as the sign that the server is up, waited for up to
            // 20000 ms.
            Assert.True(TestSetup.WaitFor(() => !Received.IsEmpty, 20000), "the game server stand-in did not start");
        }

        public void Dispose()
        {
            Server.Kill();
            // Waiting for exit ensures the process is gone before the connection check below.
            Server.WaitForExit();
            // the client has seen its connection go before the next tests connect anew
            TestSetup.WaitFor(() => !SocketConnection.Instance.IsConnected);
        }
    }

    /// <summary>The login jobs, run from the program's start: the Host's scene list, the stand-in's frames, the server stand-in.</summary>
    public class ProgramTests : JobTests
    {
        public ProgramTests(GameServerFixture server) : base(server)
        {
        }

        [Fact]
        public void FirstStartShowsSplashThenLoginView()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            Assert.True(RunUntil(() => Object.FindObjectOfType<SplashController>() != null));
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null));
            Assert.True(Object.FindObjectOfType<LoginController>() != null);
            Assert.Null(Object.FindObjectOfType<RegistrationView>());
            Assert.Contains("LoginView(Clone)", Host.Program.Show());
        }

        [Fact]
        public void LoginOpensLobbySavesUserAndNextStartLogsInByItself()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            LogIn("alice@example.com", "alice123");
            Assert.True(RunUntil(InLobby));
            // Login fills PlayerInfo with the account's id 1 and name, and stores the user under
            // loggedInUser.
            Assert.Equal(1, PlayerInfo.Instance.playerId);
            Assert.Equal("Alice Coach", PlayerInfo.Instance.name);
            Assert.Contains("alice@example.com", LocalStorageUtils.getStringValue("loggedInUser"));
            Do("click MenuBar.OnMenuButtonClick");
            Assert.True(RunUntil(() => Shows("profileText [Text: \"Alice Coach\"]")));
            // the message carries the player's id and session to the server
            Assert.True(TestSetup.WaitFor(() => Server.Received.ToArray().Length > 0 && Array.Exists(Server.Received.ToArray(),
                line => line.StartsWith("<- ") && line.Contains("\"playerId\":1,") && line.Contains("\"sessionId\":\"" + GlobalData.Instance.SessionID + "\""))));

            // A second Start keeps the data folder, so the saved user logs in with no login view.
            Start();
            Assert.True(RunUntil(InLobby));
            Assert.Equal(1, PlayerInfo.Instance.playerId);
            Assert.Null(Object.FindObjectOfType<LoginView>());
        }

        [Fact]
        public void WrongPasswordShowsServersAnswerAndStaysLoggedOut()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            LogIn("bob@example.com", "wrongpass");
            Assert.True(RunUntil(() => Shows("Incorrect Email Address or Password.")));
            // A refused login leaves the player id at 0 and stores no user.
            Assert.Equal(0, PlayerInfo.Instance.playerId);
            Assert.False(LocalStorageUtils.hasEntry("loggedInUser"));
            Assert.True(Object.FindObjectOfType<LoginView>() != null);
        }

        [Fact]
        public void EmptyEmailShowsViewsMessageAndSendsNothing()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            LogIn("", "alice123");
            // An empty email is refused by the view itself: no connection is opened and no login
            // starts.
            Assert.True(RunUntil(() => Shows(UserMessageConstants.INVALID_EMAIL_MOBILE)));
            Assert.False(SocketConnection.Instance.IsConnected);
            Assert.False(LoginHandler.Instance.IsLoginRunning);
        }

        [Fact]
        public void RegisterNewUserAndAskForForgottenPasswordShowServersAnswers()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null));
            Do("click LoginView.OnForgotPasswordButton");
            Do("type ForgotPasswordView.email carol@example.com");
            Do("click ForgotPasswordView.OnSubmitButton");
            Assert.True(RunUntil(() => Shows("A temporary password has been sent to\n'carol@example.com'")));
            Do("click InformationPopup.hidePopup");

            string email = Register();
            Assert.True(RunUntil(InLobby));
            Assert.Equal(email, PlayerInfo.Instance.email);
            // An id above 3 shows the account was newly created, not one already in the data.
            Assert.True(PlayerInfo.Instance.playerId > 3);
        }

        [Fact]
        public void LaunchDataLogsInAtOnce()
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=bob@example.com&p=bob12345");
            Assert.True(RunUntil(InLobby));
            Assert.Equal(2, PlayerInfo.Instance.playerId);
            // The u value from the launch data no longer exists as a config value once the login
            // has happened.
            Assert.False(GlobalData.Instance.HasConfigValue("u"));
        }

        [Fact]
        public void EscapeLeavesRegistrationViewAndAsksToLeaveLobby()
        {
            TestSetup.UseFreshDataFolder();
            Start();
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null));
            Do("click LoginView.OnRegisterButton");
            Assert.True(RunUntil(() => Object.FindObjectOfType<RegistrationView>() != null && Object.FindObjectOfType<LoginView>() == null));
            // Escape on the registration view returns to the login view.
            Do("key Escape");
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null && Object.FindObjectOfType<RegistrationView>() == null));

            Start("&u=carol@example.com&p=carol123");
            Assert.True(RunUntil(InLobby));
            // Escape in the lobby asks for confirmation to exit the game.
            Do("key Escape");
            Assert.True(RunUntil(() => Shows("Exit Game")));
            Assert.True(Object.FindObjectOfType<ConfirmationPopup>() != null);
        }

        [Fact]
        public void UnansweredHeartbeatBringsConnectionDown()
        {
            TestSetup.UseFreshDataFolder();
            Start("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(InLobby));
            // SIGSTOP freezes the server, so heartbeats go unanswered and the client must drop the
            // connection within a limit of 30.
            Process.Start("kill", "-STOP " + Server.Server.Id).WaitForExit();
            try
            {
                Assert.True(RunUntil(() => !SocketConnection.Instance.IsConnected, 30));
            }
            finally
            {
                // SIGCONT in finally resumes the server for later tests and for the fixture's
                // disposal.
                Process.Start("kill", "-CONT " + Server.Server.Id).WaitForExit();
            }
        }
    }
}
