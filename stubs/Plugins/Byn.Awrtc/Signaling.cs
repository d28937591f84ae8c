// Stand-in for the WebRTC Video Chat asset's signalling server: the smallest local one, so that calls to the same
// address on this machine reach each other. The first call to use a NetworkConfig.SignalingUrl (ws://127.0.0.1:port/...)
// starts it on that port in its own process; every call connects to it and joins its address with its frame size
// (0 x 0 without video); each member is told of the others ("peer id width height"), of a member who leaves
// ("gone id") and of a text another member sends it ("send id text" in, "message fromId text" out). No media goes through it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Byn.Awrtc
{
    internal static class LocalSignaling
    {
        private static readonly object hubLock = new object();
        private static readonly Dictionary<int, TcpListener> hubs = new Dictionary<int, TcpListener>();
        // members of each hub's addresses: the connection's writer by its id
        private static readonly Dictionary<string, Dictionary<short, Member>> addresses = new Dictionary<string, Dictionary<short, Member>>();
        private static short nextId;

        private class Member
        {
            public StreamWriter Writer;
            public string Size;
        }

        /// <summary>Connects to the signalling at the url (starting it when none listens there) and joins the address;
        /// what the others send comes as lines into the queue.</summary>
        public static TcpClient Join(string signalingUrl, string address, int width, int height, ConcurrentQueue<string> received)
        {
            Uri url = new Uri(signalingUrl);
            if (!IPAddress.IsLoopback(Dns.GetHostAddresses(url.Host)[0]))
            {
                throw new InvalidOperationException("The stand-in's signalling runs on this machine only: " + signalingUrl);
            }
            TcpClient client;
            try
            {
                client = new TcpClient("127.0.0.1", url.Port);
            }
            catch (SocketException)
            {
                try
                {
                    StartHub(url.Port);
                }
                catch (SocketException)
                {
                    // another process started it meanwhile
                }
                client = new TcpClient("127.0.0.1", url.Port);
            }
            StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            writer.WriteLine("join " + width + " " + height + " " + url.AbsolutePath + address);
            new Thread(() => Read(client, received)) { IsBackground = true }.Start();
            return client;
        }

        /// <summary>Sends the text to the member of that id at the same address.</summary>
        public static void Send(TcpClient client, short to, string message)
        {
            new StreamWriter(client.GetStream()) { AutoFlush = true }.WriteLine("send " + to + " " + message);
        }

        private static void Read(TcpClient client, ConcurrentQueue<string> received)
        {
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    received.Enqueue(line);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void StartHub(int port)
        {
            lock (hubLock)
            {
                if (hubs.ContainsKey(port))
                {
                    return;
                }
                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                hubs[port] = listener;
                new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient member = listener.AcceptTcpClient();
                        new Thread(() => Serve(member, port)) { IsBackground = true }.Start();
                    }
                }) { IsBackground = true }.Start();
            }
        }

        // one member: its join, then its leaving when its connection ends
        private static void Serve(TcpClient client, int port)
        {
            string address = null;
            short id = 0;
            try
            {
                StreamReader reader = new StreamReader(client.GetStream());
                string[] join = reader.ReadLine().Split(new[] { ' ' }, 4);
                Member me = new Member { Writer = new StreamWriter(client.GetStream()) { AutoFlush = true }, Size = join[1] + " " + join[2] };
                address = port + join[3];
                lock (hubLock)
                {
                    id = nextId++;
                    Dictionary<short, Member> members;
                    if (!addresses.TryGetValue(address, out members))
                    {
                        addresses[address] = members = new Dictionary<short, Member>();
                    }
                    foreach (KeyValuePair<short, Member> other in members)
                    {
                        other.Value.Writer.WriteLine("peer " + id + " " + me.Size);
                        me.Writer.WriteLine("peer " + other.Key + " " + other.Value.Size);
                    }
                    members[id] = me;
                }
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] send = line.Split(new[] { ' ' }, 3);
                    lock (hubLock)
                    {
                        Member to;
                        if (addresses[address].TryGetValue(short.Parse(send[1]), out to))
                        {
                            to.Writer.WriteLine("message " + id + " " + send[2]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (hubLock)
            {
                Dictionary<short, Member> members;
                if (address != null && addresses.TryGetValue(address, out members) && members.Remove(id))
                {
                    foreach (Member other in members.Values)
                    {
                        try
                        {
                            other.Writer.WriteLine("gone " + id);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            client.Close();
        }
    }
}
