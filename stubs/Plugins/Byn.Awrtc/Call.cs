// Stand-in for the WebRTC Video Chat asset's call API (Byn.Awrtc: ICall, MediaConfig, NetworkConfig, the call events):
// a device and network stand-in whose local video gives blank frames of a set size; with a signalling url, calls to the
// same address on this machine reach each other through the local signalling (Signaling.cs), each getting the others'
// connections, blank frames of their size (no media is sent) and the text messages sent to it; without one there is no
// remote peer.
using System;
using System.Collections.Generic;

namespace Byn.Awrtc
{
    public enum CallEventType
    {
        Invalid = 0,
        WaitForIncomingCall = 1,
        CallAccepted = 2,
        CallEnded = 3,
        FrameUpdate = 4,
        Message = 5,
        ConnectionFailed = 6,
        ListeningFailed = 7,
        ConfigurationComplete = 8,
        ConfigurationFailed = 9,
    }

    public class CallEventArgs : EventArgs
    {
        public CallEventArgs(CallEventType type)
        {
            Type = type;
        }

        public CallEventType Type { get; private set; }
    }

    public class CallAcceptedEventArgs : CallEventArgs
    {
        public CallAcceptedEventArgs(ConnectionId connectionId) : base(CallEventType.CallAccepted)
        {
            ConnectionId = connectionId;
        }

        public ConnectionId ConnectionId { get; private set; }
    }

    public class CallEndedEventArgs : CallEventArgs
    {
        public CallEndedEventArgs(ConnectionId connectionId) : base(CallEventType.CallEnded)
        {
            ConnectionId = connectionId;
        }

        public ConnectionId ConnectionId { get; private set; }
    }

    public class MessageEventArgs : CallEventArgs
    {
        public MessageEventArgs(ConnectionId connectionId, string content) : base(CallEventType.Message)
        {
            ConnectionId = connectionId;
            Content = content;
        }

        public ConnectionId ConnectionId { get; private set; }
        public string Content { get; private set; }
    }

    public class ErrorEventArgs : CallEventArgs
    {
        public ErrorEventArgs(CallEventType type, string errorMessage) : base(type)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }
    }

    public class FrameUpdateEventArgs : CallEventArgs
    {
        public FrameUpdateEventArgs(ConnectionId connectionId, IFrame frame) : base(CallEventType.FrameUpdate)
        {
            ConnectionId = connectionId;
            Frame = frame;
        }

        public ConnectionId ConnectionId { get; private set; }
        public IFrame Frame { get; private set; }
        public FramePixelFormat Format { get { return Frame.Format; } }
        /// <summary>False for the local camera's frames.</summary>
        public bool IsRemote { get { return ConnectionId != ConnectionId.INVALID; } }
    }

    public delegate void CallEventHandler(object sender, CallEventArgs args);

    public class MediaConfig
    {
        public bool Audio = true;
        public bool Video = true;
        public string VideoDeviceName = "";
        public int? IdealWidth;
        public int? IdealHeight;
        public int? IdealFrameRate;
        public FramePixelFormat Format = FramePixelFormat.ABGR;
    }

    public class IceServer
    {
        public IceServer(string url, string username = null, string credential = null)
        {
            Urls = new List<string> { url };
            Username = username;
            Credential = credential;
        }

        public List<string> Urls { get; private set; }
        public string Username { get; private set; }
        public string Credential { get; private set; }
    }

    public class NetworkConfig
    {
        public List<IceServer> IceServers = new List<IceServer>();
        public string SignalingUrl;
        public bool IsConference;
    }

    public interface ICall : IDisposable
    {
        event CallEventHandler CallEvent;
        void Configure(MediaConfig config);
        void Listen(string address);
        void Call(string address);
        void Update();
        void SetMute(bool mute);
        bool IsMute();
        void SetVolume(double volume, ConnectionId remoteUserId);
        void Send(string message, bool reliable, ConnectionId id);
    }

    /// <summary>
    /// Events come out of <see cref="Update"/>, as the asset's do: after Configure, ConfigurationComplete and then a blank
    /// local frame each Update while video is on. Without a signalling url, Listen waits for a caller who never comes and
    /// Call fails to connect; with one, both join the address: CallAccepted for each other member, then its blank frames
    /// each Update while its video is on, a Message for each text it sends to this call, and CallEnded when it leaves.
    /// </summary>
    public class StandInCall : ICall
    {
        private readonly NetworkConfig networkConfig;
        private System.Net.Sockets.TcpClient signaling;
        private readonly System.Collections.Concurrent.ConcurrentQueue<string> signals = new System.Collections.Concurrent.ConcurrentQueue<string>();
        // the other members' blank frames (null without video), by connection
        private readonly Dictionary<ConnectionId, BufferedFrame> remotes = new Dictionary<ConnectionId, BufferedFrame>();

        public StandInCall(NetworkConfig networkConfig = null)
        {
            this.networkConfig = networkConfig;
        }

        /// <summary>The local frame's size when the configuration asks for none.</summary>
        public const int DefaultWidth = 640;
        public const int DefaultHeight = 480;

        private readonly Queue<CallEventArgs> pending = new Queue<CallEventArgs>();
        private MediaConfig mediaConfig;
        private BufferedFrame localFrame;
        private bool mute;
        private bool disposed;

        public event CallEventHandler CallEvent;

        public void Configure(MediaConfig config)
        {
            CheckNotDisposed();
            mediaConfig = config;
            localFrame = null;
            if (config.Video)
            {
                int width = config.IdealWidth ?? DefaultWidth;
                int height = config.IdealHeight ?? DefaultHeight;
                localFrame = new BufferedFrame(BlankPixels(width, height), width, height, FramePixelFormat.ABGR, 0);
            }
            pending.Enqueue(new CallEventArgs(CallEventType.ConfigurationComplete));
        }

        public void Listen(string address)
        {
            CheckNotDisposed();
            if (JoinSignaling(address))
            {
                return;
            }
            pending.Enqueue(new CallEventArgs(CallEventType.WaitForIncomingCall));
        }

        public void Call(string address)
        {
            CheckNotDisposed();
            if (JoinSignaling(address))
            {
                return;
            }
            pending.Enqueue(new ErrorEventArgs(CallEventType.ConnectionFailed, "No remote peer at " + address));
        }

        // joins the address at the signalling url, if the network configuration names one
        private bool JoinSignaling(string address)
        {
            if (networkConfig == null || string.IsNullOrEmpty(networkConfig.SignalingUrl))
            {
                return false;
            }
            if (signaling == null)
            {
                signaling = LocalSignaling.Join(networkConfig.SignalingUrl, address, localFrame != null ? localFrame.Width : 0, localFrame != null ? localFrame.Height : 0, signals);
            }
            pending.Enqueue(new CallEventArgs(CallEventType.WaitForIncomingCall));
            return true;
        }

        public void Update()
        {
            if (disposed)
            {
                return;
            }
            string signal;
            while (signals.TryDequeue(out signal))
            {
                string[] parts = signal.Split(' ');
                ConnectionId connectionId = new ConnectionId(short.Parse(parts[1]));
                if (parts[0] == "peer")
                {
                    int width = int.Parse(parts[2]), height = int.Parse(parts[3]);
                    remotes[connectionId] = width > 0 ? new BufferedFrame(BlankPixels(width, height), width, height, FramePixelFormat.ABGR, 0) : null;
                    pending.Enqueue(new CallAcceptedEventArgs(connectionId));
                }
                else if (parts[0] == "message")
                {
                    pending.Enqueue(new MessageEventArgs(connectionId, signal.Substring(parts[0].Length + parts[1].Length + 2)));
                }
                else if (remotes.Remove(connectionId))
                {
                    pending.Enqueue(new CallEndedEventArgs(connectionId));
                }
            }
            while (pending.Count > 0)
            {
                Raise(pending.Dequeue());
            }
            if (localFrame != null)
            {
                Raise(new FrameUpdateEventArgs(ConnectionId.INVALID, localFrame));
            }
            foreach (KeyValuePair<ConnectionId, BufferedFrame> remote in new List<KeyValuePair<ConnectionId, BufferedFrame>>(remotes))
            {
                if (remote.Value != null && !disposed)
                {
                    Raise(new FrameUpdateEventArgs(remote.Key, remote.Value));
                }
            }
        }

        public void SetMute(bool mute)
        {
            this.mute = mute;
        }

        public bool IsMute()
        {
            return mute;
        }

        public void SetVolume(double volume, ConnectionId remoteUserId)
        {
        }

        /// <summary>The text goes to that member through the signalling (reliable or not, it arrives).</summary>
        public void Send(string message, bool reliable, ConnectionId id)
        {
            if (signaling != null)
            {
                LocalSignaling.Send(signaling, id.id, message);
            }
        }

        public void Dispose()
        {
            disposed = true;
            pending.Clear();
            localFrame = null;
            remotes.Clear();
            if (signaling != null)
            {
                signaling.Close();
                signaling = null;
            }
        }

        private void Raise(CallEventArgs args)
        {
            CallEventHandler handler = CallEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void CheckNotDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>Opaque black, 4 bytes a pixel.</summary>
        private static byte[] BlankPixels(int width, int height)
        {
            byte[] pixels = new byte[width * height * 4];
            for (int i = 3; i < pixels.Length; i += 4)
            {
                pixels[i] = 255;
            }
            return pixels;
        }
    }
}
