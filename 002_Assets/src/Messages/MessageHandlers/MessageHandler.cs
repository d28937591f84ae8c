using System.Collections;
using System.Collections.Generic;
using CommonLib;
using Newtonsoft.Json;
using UnityEngine;

namespace Messages {
    /// <summary>
    /// Sends the client's messages to the game server: fills each message with the player's id, session and app
    /// number, serialises it and sends it through SocketConnection, connecting the socket when needed.
    /// Once connected, it hands the socket's receiver to SocketMessageParser and starts the heartbeat.
    /// Held by the preload scene (scene 0) next to SocketMessageParser.
    /// </summary>
    public class MessageHandler : MonoBehaviour {
        private const int APP_NO = 1;
        private const short HEARTBEAT_INTERVAL = 2000;
        private const short HEARTBEAT_RESPONSE_COUNT = 5;
        private const float RECONNECT_DELAY = 2f;

        private static MessageHandler instance;

        // messages waiting for the socket to connect
        private readonly List<string> pendingMessageList = new List<string> ();
        // connection status changes from the socket's threads, handled in Update
        private readonly List<MessageUtils.ConnectionStatus> connectionStatusList = new List<MessageUtils.ConnectionStatus> ();
        /// <summary>
        /// connecting is true from connectSocket until the socket reports CONNECTED or a
        /// disconnect, which keeps a second ConnectSocket from starting. reconnecting is true while
        /// a delayed reconnect is pending.
        /// </summary>
        private bool connecting;
        private bool reconnecting;
        private MessageUtils.SignalStrength signalStrength = MessageUtils.SignalStrength.EXCELLENT;
        private string CLASSNAME;

        private MessageHandler () {
        }

        #region Life Cycle Methods
        private void Awake () {
            DontDestroyOnLoad (gameObject);

            instance = this;
            CLASSNAME = GetType ().Name;
        }

        public static MessageHandler Instance {
            get {
                return instance;
            }
        }

        private void OnDestroy () {
            instance = null;
        }

        void Update () {
            List<MessageUtils.ConnectionStatus> statusList;
            // Socket threads add statuses under this same lock. The copy is taken and the list
            // cleared under the lock, and the statuses are handled after its release, on the main
            // thread, in arrival order.
            lock (connectionStatusList) {
                if (connectionStatusList.Count == 0) {
                    return;
                }
                statusList = new List<MessageUtils.ConnectionStatus> (connectionStatusList);
                connectionStatusList.Clear ();
            }

            foreach (MessageUtils.ConnectionStatus status in statusList) {
                switch (status) {
                    case MessageUtils.ConnectionStatus.CONNECTED:
                        onSocketConnected ();
                        break;

                    case MessageUtils.ConnectionStatus.DISCONNECTED:
                        onSocketDisconnected (true);
                        break;

                    case MessageUtils.ConnectionStatus.FORCE_CLOSE:
                        onSocketDisconnected (false);
                        break;
                }
            }
        }
        #endregion

        #region Sending Methods
        /// <summary>
        /// Sends the message to the server, connecting the socket first when it is not connected.
        /// </summary>
        public void SendMessage (BaseMessage message, bool showBusyCursor = true) {
            // Only a message without a player id gets the current one. sessionId and appNo are
            // always overwritten.
            if (message.playerId <= 0) {
                message.playerId = PlayerInfo.Instance.playerId;
            }
            message.sessionId = GlobalData.Instance.SessionID;
            message.appNo = APP_NO;

            // Serialised at this point, so a queued message keeps the session id it had when it
            // was queued, not one set by a later login.
            string payload = JsonConvert.SerializeObject (message);

            if (showBusyCursor && PopupLayer.Instance != null) {
                PopupLayer.Instance.ShowBusyCursor ();
            }

            if (SocketConnection.Instance.IsConnected) {
                SocketConnection.Instance.sendMessage (payload);
            } else {
                // The payload waits for onSocketConnected. Repeated sends during a connection
                // attempt only add to this list, since connectSocket returns early.
                lock (pendingMessageList) {
                    pendingMessageList.Add (payload);
                }
                connectSocket ();
            }
        }

        /// <summary>
        /// Closes the socket and connects it again; a logged in player logs in again on the new connection.
        /// </summary>
        public void DisconnectAndReconnect () {
            SocketConnection.Instance.closeSocket ();
            reconnect ();
        }
        #endregion

        #region Connection Methods
        private void connectSocket () {
            if (connecting || SocketConnection.Instance.IsConnected) {
                return;
            }
            connecting = true;

            // launch configuration ("server", "port" of the URL query), else the production server
            GlobalData globalData = GlobalData.Instance;
            SocketUtils.Host = globalData.HasConfigValue ("server") ? globalData.GetConfigValue ("server") : globalData.PRODUCTION_SERVER["server"];
            // int.Parse throws on a port value that is not a number.
            SocketUtils.Port = int.Parse (globalData.HasConfigValue ("port") ? globalData.GetConfigValue ("port") : globalData.PRODUCTION_SERVER["port"]);

            showLog ("Connecting to " + SocketUtils.Host + ":" + SocketUtils.Port);
            SocketConnection.Instance.ConnectSocket (connectionStatusReceiver, signalStrengthReceiver);
        }

        private void reconnect () {
            if (!reconnecting) {
                reconnecting = true;
                StartCoroutine (reconnectAfterDelay ());
            }
        }

        private IEnumerator reconnectAfterDelay () {
            yield return new WaitForSeconds (RECONNECT_DELAY);

            // Cleared so that a stale attempt cannot hold connectSocket's guard.
            connecting = false;
            connectSocket ();
        }

        // called on the socket's threads
        private void connectionStatusReceiver (MessageUtils.ConnectionStatus status) {
            lock (connectionStatusList) {
                connectionStatusList.Add (status);
            }
        }

        // called on the socket's threads
        private void signalStrengthReceiver (MessageUtils.SignalStrength strength) {
            // Only a change of strength is logged; onSocketConnected resets it to EXCELLENT.
            if (signalStrength != strength) {
                signalStrength = strength;
                Debug.Log (CLASSNAME + " : Signal Strength = " + strength);
            }
        }

        private void onSocketConnected () {
            connecting = false;
            // Read before clearing it, so that only a connection made by reconnect() triggers the
            // login below.
            bool wasReconnecting = reconnecting;
            reconnecting = false;
            signalStrength = MessageUtils.SignalStrength.EXCELLENT;

            SocketMessageParser.Instance.OnSocketConnect ();

            // The heartbeat payload is built once per connection, with the player id and session
            // id of this moment.
            Heartbeat heartbeat = new Heartbeat ();
            heartbeat.playerId = PlayerInfo.Instance.playerId;
            heartbeat.sessionId = GlobalData.Instance.SessionID;
            heartbeat.appNo = APP_NO;
            HeartbeatHandler.Instance.initialize (HEARTBEAT_INTERVAL, HEARTBEAT_RESPONSE_COUNT, JsonConvert.SerializeObject (heartbeat));
            HeartbeatHandler.Instance.startHeartbeat ();

            // a logged in player validates the session on the new connection first
            if (wasReconnecting && PlayerInfo.Instance.playerId > 0 && !LoginHandler.Instance.IsLoginRunning) {
                LoginHandler.Instance.StartLogin (false);
            }

            // StartLogin above sends straight on the connected socket, so the login request goes
            // out ahead of these queued payloads. The queued payloads follow in the order they
            // were added.
            List<string> messageList;
            lock (pendingMessageList) {
                messageList = new List<string> (pendingMessageList);
                pendingMessageList.Clear ();
            }
            foreach (string payload in messageList) {
                SocketConnection.Instance.sendMessage (payload);
            }
        }

        private void onSocketDisconnected (bool connectionLost) {
            // A disconnect that arrives while connecting means the attempt itself failed.
            bool attemptFailed = connecting;
            connecting = false;

            if (SocketMessageParser.Instance != null) {
                SocketMessageParser.Instance.OnSocketDisconnect ();
            }

            // Only a lost connection reconnects, not FORCE_CLOSE. It also needs AutoReconnect and
            // either a logged in player or queued messages.
            if (connectionLost && SocketUtils.AutoReconnect && (PlayerInfo.Instance.playerId > 0 || pendingMessageList.Count > 0)) {
                // the lost socket may still be open (heartbeat): close it before connecting again
                SocketConnection.Instance.closeSocket ();
                // A failed attempt inside a reconnect clears the flag so that reconnect()
                // schedules another try after the delay. Otherwise a pending reconnect is not
                // started twice.
                if (attemptFailed) {
                    reconnecting = false;
                }
                reconnect ();
            }
        }
        #endregion

        private void showLog (string message) {
            Debug.Log (CLASSNAME + " : " + message);
        }
    }
}
