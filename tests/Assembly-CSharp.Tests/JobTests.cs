using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommonLib;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace AssemblyCSharp.Tests
{
    /// <summary>A job's test, run from the program's start: the Host's scene list, the stand-in's frames, the server stand-in.</summary>
    public abstract class JobTests : IClassFixture<GameServerFixture>
    {
        /// <summary>
        /// Through IClassFixture, one server is shared by all the tests of a class, so their data
        /// and games carry over between tests.
        /// </summary>
        protected readonly GameServerFixture Server;
        /// <summary>
        /// One local S3 server serves the whole test run. It is created on the first Start that
        /// needs it.
        /// </summary>
        private static LocalS3.LocalS3Server s3;

        protected JobTests(GameServerFixture server)
        {
            Server = server;
        }

        /// <summary>Starts the program anew, as a new process would: scene 0 with the launch data.</summary>
        protected void Start(string launchData = "")
        {
            // the S3 bucket's local replacement, as the Host starts it
            if (Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3") == null)
            {
                // An endpoint that is already set is left as it is. When a test clears its own
                // endpoint, the next Start points back to this shared server.
                if (s3 == null)
                {
                    // Port 0 lets the system pick a free port. The GUID gives each run its own
                    // folder.
                    s3 = new LocalS3.LocalS3Server(Path.Combine(Path.GetTempPath(), "chessera-tests-s3-" + Guid.NewGuid().ToString("N")), 0);
                    s3.Start();
                }
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", s3.Endpoint);
            }
            // The old connection is closed first, so that its messages cannot reach the new
            // session.
            SocketConnection.Instance.closeSocket();
            StandIn.Reset();
            PlayerPrefs.Reload();
            PlayerInfo.Instance.ClearData();
            GlobalData.Instance.SessionID = "na";
            GlobalData.Instance.SetURLQuery("server=127.0.0.1&port=" + Server.Port + launchData);
            Host.Scenes.Register();
            SceneManager.LoadScene(0);
        }

        protected static bool RunUntil(Func<bool> done, int seconds = 15)
        {
            // Returns false on timeout rather than throwing, so callers assert on the result. A
            // condition that is already true runs no frame.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                StandIn.RunFrame();
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Whether the game server stand-in printed such a line (its output reaches the test a little later).</summary>
        protected bool ServerPrinted(Func<string, bool> line)
        {
            // Server.Received is read from a snapshot array, since lines are added while it is
            // being read.
            return TestSetup.WaitFor(() => Array.Exists(Server.Received.ToArray(), l => line(l)));
        }

        protected static void Do(string command)
        {
            Host.Program.Run(command, TextWriter.Null);
        }

        protected static bool Shows(string text)
        {
            return Host.Program.Show().Contains(text);
        }

        protected static bool InLobby()
        {
            return Object.FindObjectOfType<LobbyController>() != null && Object.FindObjectOfType<LobbyBottomButtons>() != null;
        }

        protected void LogIn(string loginId, string password)
        {
            Assert.True(RunUntil(() => Object.FindObjectOfType<LoginView>() != null));
            Do("type LoginView.loginId " + loginId);
            Do("type LoginView.password " + password);
            Do("click LoginView.OnLoginButton");
        }

        /// <summary>The program started anew with a fresh data folder, the launch data logging the player in at once: in the lobby.</summary>
        protected void StartInLobby(string launchData)
        {
            TestSetup.UseFreshDataFolder();
            Start(launchData);
            Assert.True(RunUntil(InLobby));
        }

        /// <summary>A new player registered from the login view (password secret12): the e-mail.</summary>
        protected static string Register()
        {
            string email = "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            Do("click LoginView.OnRegisterButton");
            Do("type RegistrationView.loginId " + email);
            Do("type RegistrationView.password secret12");
            Do("type RegistrationView.confirmPassword secret12");
            Do("click RegistrationView.OnRegisterButton");
            return email;
        }
    }

    /// <summary>Another player in a job's test: a plain socket client that logs in and speaks the protocol's JSON.</summary>
    public sealed class SocketPlayer : IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        /// <summary>
        /// WaitFor never removes from this queue. Tests drain it with TryDequeue when they need
        /// later messages only.
        /// </summary>
        public readonly ConcurrentQueue<JObject> Received = new ConcurrentQueue<JObject>();
        public long PlayerId;
        public string SessionId = "";

        public SocketPlayer(int port, string email, string password)
        {
            client = new TcpClient("127.0.0.1", port);
            stream = client.GetStream();
            // A background thread, so a reader blocked in Read does not keep the test process
            // alive.
            new Thread(Read) { IsBackground = true }.Start();
            Send(new JObject { ["messageId"] = 1100001, ["email"] = email, ["password"] = password, ["isLogin"] = true });
            JObject login = WaitFor(1100004);
            PlayerId = (long)login["playerId"];
            SessionId = (string)login["sessionId"];
        }

        public void Send(JObject message)
        {
            // Only fields the message lacks are filled in, so a test can still send a different
            // playerId or sessionId.
            if (message["playerId"] == null) message["playerId"] = PlayerId;
            if (message["sessionId"] == null) message["sessionId"] = SessionId;
            if (message["appNo"] == null) message["appNo"] = 1;
            // The four ampersands end each message on the wire. Read splits incoming data on the
            // same mark.
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None) + "&&&&");
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The first message received with that id (and passing the test), waiting for it if need be.</summary>
        public JObject WaitFor(int messageId, Func<JObject, bool> test = null, int millis = 10000)
        {
            JObject found = null;
            TestSetup.WaitFor(() => (found = System.Linq.Enumerable.FirstOrDefault(Received, m => (int)m["messageId"] == messageId && (test == null || test(m)))) != null, millis);
            Assert.True(found != null, "no message " + messageId);
            return found;
        }

        private void Read()
        {
            string pending = "";
            byte[] buffer = new byte[8192];
            // Reading stops when the stream ends or throws, as it does once Dispose closes the
            // client.
            try
            {
                int size;
                while ((size = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Data is accumulated because one read may hold part of a message or several
                    // whole ones.
                    pending += Encoding.UTF8.GetString(buffer, 0, size);
                    int index;
                    while ((index = pending.IndexOf("&&&&", StringComparison.Ordinal)) >= 0)
                    {
                        Received.Enqueue(JObject.Parse(pending.Substring(0, index)));
                        pending = pending.Substring(index + 4);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
