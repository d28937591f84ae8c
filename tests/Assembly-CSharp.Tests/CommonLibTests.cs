/*
 * Tests the shared socket layer against a real loopback TcpListener: each test connects the
 * SocketConnection singleton through ConnectToListener and plays the server on the accepted
 * Socket. They cover delimiter framing in both directions, the status reported when the peer
 * closes, and the strength steps HeartbeatHandler reports when pings go unanswered.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CommonLib;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class CommonLibTests
    {
        /// <summary>
        /// Port 0 lets the OS choose the listener's port, so the real port is read back from
        /// LocalEndpoint; the message receiver is installed only when CONNECTED arrives, and
        /// strengths may be null.
        /// </summary>
        private static Socket ConnectToListener(TcpListener listener, ConcurrentQueue<string> received, ConcurrentQueue<MessageUtils.ConnectionStatus> statuses, ConcurrentQueue<MessageUtils.SignalStrength> strengths = null)
        {
            SocketUtils.Host = "127.0.0.1";
            SocketUtils.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            SocketConnection.Instance.ConnectSocket(
                status => { statuses.Enqueue(status); if (status == MessageUtils.ConnectionStatus.CONNECTED) SocketConnection.Instance.setMessageReceiver(received.Enqueue); },
                strength => strengths?.Enqueue(strength));
            // AcceptSocket blocks until the client connects; CONNECTED is then awaited with a
            // timeout, failing the test if it never comes.
            Socket server = listener.AcceptSocket();
            Assert.True(TestSetup.WaitFor(() => statuses.Contains(MessageUtils.ConnectionStatus.CONNECTED)));
            return server;
        }

        [Fact]
        public void SocketConnectionSendsDelimitedMessagesAndReassemblesReceivedOnes()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new ConcurrentQueue<string>();
            var statuses = new ConcurrentQueue<MessageUtils.ConnectionStatus>();
            using (Socket server = ConnectToListener(listener, received, statuses))
            {
                SocketConnection.Instance.sendMessage("{\"messageId\":1}");
                SocketConnection.Instance.sendMessage("{\"messageId\":2}");
                byte[] buffer = new byte[256];
                string sent = "";
                // TCP may merge or split the two sends, so reads accumulate until the second
                // message's delimiter has arrived.
                while (!sent.EndsWith("2}" + MessageUtils.Delimiter))
                {
                    sent += Encoding.UTF8.GetString(buffer, 0, server.Receive(buffer));
                }
                Assert.Equal("{\"messageId\":1}&&&&{\"messageId\":2}&&&&", sent);

                // one message in pieces, then two in one chunk
                server.Send(Encoding.UTF8.GetBytes("{\"first\":"));
                // The pauses make the pieces likely to arrive as separate reads, and the delimiter
                // itself is split into && and &&.
                Thread(100);
                server.Send(Encoding.UTF8.GetBytes("1}&&"));
                Thread(100);
                // This chunk ends the first message and carries two whole ones, which must come
                // out separately and in order.
                server.Send(Encoding.UTF8.GetBytes("&&{\"a\":2}&&&&{\"b\":3}&&&&"));
                Assert.True(TestSetup.WaitFor(() => received.Count == 3));
                Assert.Equal(new[] { "{\"first\":1}", "{\"a\":2}", "{\"b\":3}" }, received.ToArray());

                // a name whose é comes in two reads
                byte[] name = Encoding.UTF8.GetBytes("{\"name\":\"José\"}&&&&");
                // {"name":"Jos is 12 bytes and é takes two bytes in UTF-8, so the first send ends
                // after é's first byte; the receiver must keep the bytes rather than decode each
                // read alone.
                server.Send(name, 0, 13, SocketFlags.None);
                Thread(100);
                server.Send(name, 13, name.Length - 13, SocketFlags.None);
                Assert.True(TestSetup.WaitFor(() => received.Count == 4));
                Assert.Equal("{\"name\":\"José\"}", received.ToArray()[3]);
            }
            SocketConnection.Instance.closeSocket();
            listener.Stop();
        }

        [Fact]
        public void SocketConnectionReportsLossWhenPeerCloses()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var statuses = new ConcurrentQueue<MessageUtils.ConnectionStatus>();
            Socket server = ConnectToListener(listener, new ConcurrentQueue<string>(), statuses);
            // Closing the server side must be reported as DISCONNECTED and must clear IsConnected.
            server.Close();
            Assert.True(TestSetup.WaitFor(() => statuses.Contains(MessageUtils.ConnectionStatus.DISCONNECTED)));
            Assert.False(SocketConnection.Instance.IsConnected);
            listener.Stop();
        }

        [Fact]
        public void HeartbeatStrengthFallsAsPingsGoUnanswered()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var statuses = new ConcurrentQueue<MessageUtils.ConnectionStatus>();
            var strengths = new ConcurrentQueue<MessageUtils.SignalStrength>();
            using (Socket server = ConnectToListener(listener, new ConcurrentQueue<string>(), statuses, strengths))
            {
                // The server side never replies to the ping, so every heartbeat goes unanswered.
                HeartbeatHandler.Instance.initialize(50, 5, "{\"messageId\":1000001}");
                HeartbeatHandler.Instance.startHeartbeat();
                Assert.True(TestSetup.WaitFor(() => strengths.Contains(MessageUtils.SignalStrength.DISCONNECTED)));
            }
            // Distinct keeps first-seen order, so this proves the strengths fell through GOOD,
            // MEDIUM, POOR and DISCONNECTED in that order, with no other value.
            List<MessageUtils.SignalStrength> seen = strengths.Distinct().ToList();
            Assert.Equal(new[] { MessageUtils.SignalStrength.GOOD, MessageUtils.SignalStrength.MEDIUM, MessageUtils.SignalStrength.POOR, MessageUtils.SignalStrength.DISCONNECTED }, seen);
            Assert.Contains(MessageUtils.ConnectionStatus.DISCONNECTED, statuses);
            listener.Stop();
        }

        /// <summary>
        /// Sleeps the test thread so that consecutive sends tend to reach the client as separate
        /// reads.
        /// </summary>
        private static void Thread(int millis) { System.Threading.Thread.Sleep(millis); }
    }
}
