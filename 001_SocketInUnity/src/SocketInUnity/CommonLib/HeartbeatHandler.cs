/*
 * Tracks whether the server still answers periodic heartbeat messages, using a sliding window of
 * booleans with one slot per timer tick. A System.Timers.Timer fires on a thread-pool thread. Each
 * tick shifts the window, appends whether a response arrived since the previous tick and clears
 * that flag. It then asks SignalStrengthLogic for a strength and either sends the next heartbeat
 * through SocketConnection or reports the connection lost. SocketConnection calls gotResponse when
 * data arrives and stopHeartbeat on disconnect. Call initialize before startHeartbeat so the
 * interval and message are set; initialize is ignored while running.
 */
using System.Timers;
using UnityEngine;

namespace CommonLib
{
    public class HeartbeatHandler
    {
        private static HeartbeatHandler instance = new HeartbeatHandler();

        /// <summary>
        /// Window length used until initialize replaces it.
        /// </summary>
        private short responseCount = 5;
        private bool runningHearbeat = false;
        private string heartbeatRequest = "";
        /// <summary>
        /// Index 0 is the oldest interval and the last index the newest; true means an answer
        /// arrived in that interval.
        /// </summary>
        private bool[] pingList;
        private bool responseReceived = false;
        private System.Timers.Timer heartbeatTimer = null;

        private HeartbeatHandler()
        {
            instance = this;
            pingList = new bool[responseCount];

            // Heartbeat Logic
            // Ping to the server at specific intervals and wait for an answer; if the answer does not come, 
            // then increase a timeout error counter; if e.g. two pings sent in sequence don't send answer, 
            // then the connection is considered lost.

            heartbeatTimer = new System.Timers.Timer();
            // Order matters: setPingList records responseReceived before it is cleared, so the
            // next interval starts with no answer counted.
            heartbeatTimer.Elapsed += delegate (object sender, ElapsedEventArgs e) { setPingList(); responseReceived = false; checkConnection(); };
            heartbeatTimer.Stop();
        }

        public static HeartbeatHandler Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Instance returns null afterwards; this class never recreates it.
        /// </summary>
        public static void clearInstance()
        {
            instance.stopHeartbeat();
            instance = null;
        }

        /// <summary>
        /// responseCount must be at least 1, because setPingList writes pingList[responseCount -
        /// 1]. The interval is a short, so at most 32767 ms.
        /// </summary>
        public void initialize(short intervalInMiliSeconds, short responseCount, string heartBeatMessage)
        {
            if (runningHearbeat)
            {
                return;
            }

            this.responseCount = responseCount;
            pingList = new bool[responseCount];
            resetPingList();

            heartbeatTimer.Interval = intervalInMiliSeconds;
            heartbeatRequest = heartBeatMessage;
        }

        public void SetHeartbeat(string heartBeatMessage)
        {
            heartbeatRequest = heartBeatMessage;
        }

        public void startHeartbeat()
        {
            if (runningHearbeat)
            {
                return;
            }

            runningHearbeat = true;
            heartbeatTimer.Start();
        }

        public void stopHeartbeat()
        {
            resetPingList();
            runningHearbeat = false;

            if (heartbeatTimer != null)
            {
                heartbeatTimer.Stop();
            }
        }

        public void gotResponse()
        {
            responseReceived = true;
        }

        // Pings will be turning this list, as queue FIFO
        private void setPingList()
        {
            // Example: window [T,T,F,T,T] with no answer this tick becomes [T,F,T,T,F].
            int lastIndex = responseCount - 1;
            for (int a = 0; a < lastIndex; a++)
            {
                pingList[a] = pingList[a + 1];
            }
            pingList[lastIndex] = responseReceived;

            if (!responseReceived)
            {
                // A missed answer is broadcast as VALIDATE_CONNECTION right away, before the
                // strength is evaluated.
                SocketConnection.Instance.sendSocketConnectionStatus(MessageUtils.ConnectionStatus.VALIDATE_CONNECTION);
            }
        }

        // Check whether Server has still responding in intervals according to the no of pings
        // as riskList
        private void checkConnection()
        {
            MessageUtils.SignalStrength signalStrength = SignalStrengthLogic.getSignalStrength(pingList);

            // The strength is reported on every tick; DISCONNECTED leads to ConnectionLost, which
            // also stops this heartbeat.
            SocketConnection.Instance.setSignalStrength(signalStrength);
            if (signalStrength == MessageUtils.SignalStrength.DISCONNECTED)
            {
                SocketConnection.Instance.ConnectionLost();
            }
            else
            {
                // The heartbeat is flagged so sendMessage does not log it.
                SocketConnection.Instance.sendMessage(heartbeatRequest, true);
            }
        }

        private void resetPingList()
        {
            // Every slot is set to true, so a fresh start counts as fully healthy rather than as
            // missed pings.
            responseReceived = false;
            if (pingList != null)
            {
                int lastIndex = pingList.Length;
                for (int a = 0; a < lastIndex; a++)
                {
                    pingList[a] = true;
                }
            }
        }
    }
}
