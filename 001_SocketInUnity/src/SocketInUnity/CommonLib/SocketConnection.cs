/*
 * Manages a single TCP client connection. ConnectSocket resolves SocketUtils.Host and connects
 * asynchronously. On success it marks the state CONNECTED, starts a background receive thread and
 * reports the status. Outgoing text gets MessageUtils.Delimiter appended, is encoded, queued and
 * sent one message at a time, each completed send starting the next. The receive thread decodes
 * UTF-8 incrementally, accumulates text, splits it on the delimiter and hands each complete
 * message to messageReceiver. connectionStatus is shared across threads: ConnectionLost and
 * closeSocket change it to end the receive loop, and both stop the heartbeat. Receivers are
 * invoked on whichever thread detects the event.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

using UnityEngine;

namespace CommonLib
{
    public class SocketConnection
    {
        private static readonly SocketConnection instance = new SocketConnection();

        private Socket socket;
        private MessageUtils.ConnectionStatus connectionStatus = MessageUtils.ConnectionStatus.NONE;
        private MessageUtils.SignalStrengthReceiver signalStrengthReceiver;
        private MessageUtils.ConnectionStatusReceiver connStatusReceiver;
        private MessageUtils.MessageReceiver messageReceiver;
        /// <summary>
        /// FIFO of encoded messages waiting to be sent; every access locks on the list itself.
        /// </summary>
        private readonly List<byte[]> sendingMessageList = new List<byte[]>();
        /// <summary>
        /// True while one send is outstanding, so messages reach the socket in order and never
        /// overlap.
        /// </summary>
        private bool processingSendMessage = false;
        /// <summary>
        /// The decoder keeps a partial multi-byte sequence between calls, so a character split
        /// across two receives still decodes correctly.
        /// </summary>
        private readonly System.Text.Decoder utf8Decoder = System.Text.Encoding.UTF8.GetDecoder();

        /// <summary>
        /// Text received but not yet terminated by the delimiter.
        /// </summary>
        private string messageData = "";
        /// <summary>
        /// Buffer size of the first blocking read in each loop pass.
        /// </summary>
        private int minFrames = 5;

        private SocketConnection()
        {
            //Instantiate Singleton instance
        }

        public static SocketConnection Instance
        {
            get
            {
                return instance;
            }
        }

        public void ConnectSocket(MessageUtils.ConnectionStatusReceiver connStatusReceiver, MessageUtils.SignalStrengthReceiver strengthReceiver)
        {
            this.connStatusReceiver = connStatusReceiver;
            this.signalStrengthReceiver = strengthReceiver;

            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPHostEntry hostEntry = Dns.GetHostEntry(SocketUtils.Host);
                // Uses the first address DNS returns.
                IPAddress ipAddress = hostEntry.AddressList[0];

                // Connect to Server
                SocketAsyncEventArgs asyncArgs = new SocketAsyncEventArgs();
                asyncArgs.RemoteEndPoint = new IPEndPoint(ipAddress, SocketUtils.Port);
                asyncArgs.Completed += socketConnectComplete;
				if (!socket.ConnectAsync(asyncArgs))
				{
					// Completed at once: no Completed event is raised
					socketConnectComplete(socket, asyncArgs);
				}
            }
            catch (SocketException e)
            {
                Debug.Log(this.GetType().Name + " : Connection Error in connectSocket() : " + e.Message);
                ConnectionLost();
            }
        }

        private void socketConnectComplete(object sender, SocketAsyncEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.SocketError == SocketError.Success)
                {
                    // Connection Successful
                    Debug.Log(this.GetType().Name + " : Connection Established : " + eventArgs.RemoteEndPoint);
                    // The state must be CONNECTED before the thread starts, because the receive
                    // loop runs only while it is CONNECTED.
                    connectionStatus = MessageUtils.ConnectionStatus.CONNECTED;

                    //Start Message Receiver Thread
				    Thread receiverThread = new Thread(new ThreadStart(StartMessageReceiverThread));
				    receiverThread.Start ();

                    //Broadcast connection success
                    sendSocketConnectionStatus(connectionStatus);
                }
                else
                {
                    Debug.LogError(this.GetType().Name + " : Connection Failed : " + eventArgs.RemoteEndPoint + " : " + eventArgs.SocketError + " : " + eventArgs.UserToken);
                    ConnectionLost();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(this.GetType().Name + " : SocketConnectException : " + e.Message);
                ConnectionLost();
            }
        }

        public void sendSocketConnectionStatus(MessageUtils.ConnectionStatus status)
		{
			// Both receivers are optional; a null receiver is skipped.
			if (connStatusReceiver != null) {
				connStatusReceiver (status);
			}
		}

        public void setSignalStrength(MessageUtils.SignalStrength state)
        {
            if (signalStrengthReceiver != null)
            {
                signalStrengthReceiver(state);
            }
        }

        // To Handle Client Manual Disconnection
        public void closeSocket()
        {
            try
            {
                connectionStatus = MessageUtils.ConnectionStatus.FORCE_CLOSE; // To block reconnection request
                messageReceiver = null;
                messageData = "";
                HeartbeatHandler.Instance.stopHeartbeat();

                // To end receiver thread
                socket.Shutdown(SocketShutdown.Both);
                socket.Disconnect(false);
            }
            catch (Exception e)
            {
                Debug.LogWarning(this.GetType().Name + " : closeSocket() : " + e.Message);
            }

            // Reported even when shutdown threw.
            sendSocketConnectionStatus(connectionStatus);
        }

        public void ConnectionLost()
        {
            // Setting this state ends the receive loop at its next check; the socket itself is not
            // shut down here.
            connectionStatus = MessageUtils.ConnectionStatus.DISCONNECTED;
            messageReceiver = null;
            messageData = "";
            HeartbeatHandler.Instance.stopHeartbeat();
            setSignalStrength(MessageUtils.SignalStrength.DISCONNECTED);

            sendSocketConnectionStatus(connectionStatus);
        }

        public bool IsConnected
        {
            get
            {
                return connectionStatus == MessageUtils.ConnectionStatus.CONNECTED;
            }
        }

        // Send any message on connected socket
		public void sendMessage (string message, bool isHeartbeat = false)
		{
            if (!isHeartbeat)
            {
                Debug.Log(this.GetType().Name + " : Sending " + message);
            }
            // The appended delimiter is the same framing that receivedDataChunk splits incoming
            // text on.
            byte[] data = CommonUtils.stringToByteArray(message+ MessageUtils.Delimiter);
            lock (sendingMessageList) { sendingMessageList.Add(data); }
            sendNextMessage();
        }

        private void sendNextMessage()
        {
            lock (sendingMessageList)
            {
            // Only the head of the queue is taken, and only when nothing is in flight; pushMessage
            // runs while the lock is held.
            if (!processingSendMessage)
            {
                if (sendingMessageList.Count > 0)
                {
                    processingSendMessage = true;
                    byte[] data = sendingMessageList[0];
                    sendingMessageList.RemoveAt(0);
                    pushMessage(data);
                }
            }
            }
        }

        private void pushMessage(byte[] data)
        {
            SocketAsyncEventArgs newArgs = new SocketAsyncEventArgs();
            newArgs.SetBuffer(data, 0, data.Length);
            newArgs.Completed += messageSendCallback;

            bool isAsync = false;
            try
            {
                // SendAsync returns false when it completed at once. No Completed event follows,
                // so that case is handled below. After an exception isAsync stays false, so the
                // queue keeps draining.
                isAsync = socket.SendAsync(newArgs);
            }
            catch (SocketException e)
            {
                Debug.LogError(this.GetType().Name + " : sendMessage() : " + e.Message);

                ConnectionLost();
            }

            if (!isAsync)
            {
                // This mirrors the end of messageSendCallback for the synchronous path.
                processingSendMessage = false;
                sendNextMessage();
            }
        }

        /*
         * Callback
         * */

        private void messageSendCallback(object sender, SocketAsyncEventArgs eventArgs)
        {
            try
            {
                if (eventArgs.SocketError == SocketError.Success)
                {
                    //Successful sending can be consider same as receiving : it means connection is valid
                }
                else
                {
                    Debug.LogWarning(this.GetType().Name + " : Sending message failed : " + eventArgs.SocketError);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(this.GetType().Name + " : sendCallback() : " + e.Message);
                ConnectionLost();
            }
            // Cleared whatever the outcome, so one failed send does not stall the queue.
            processingSendMessage = false;
            sendNextMessage();
        }

        // Managing Received Data
		public void setMessageReceiver (MessageUtils.MessageReceiver messageReceiver)
		{
			this.messageReceiver = messageReceiver;
		}

		private void StartMessageReceiverThread ()
		{
            messageData = "";
            // The decoder is reset for each new connection so bytes left over from an earlier one
            // are dropped.
            utf8Decoder.Reset();

            while (connectionStatus == MessageUtils.ConnectionStatus.CONNECTED)
            {
                try
                {
                    // minFrame is to ensure at least one or more bytes of length is comming
                    byte[] receiveBuf1 = new byte[minFrames];

                    //Receiving minFrames
                    int minFrameSize = socket.Receive(receiveBuf1);
                    // Receive returning 0 means the peer closed the connection. It is turned into
                    // a SocketException so the shared handler below ends the loop.
                    if (minFrameSize == 0) {
                        // The peer closed the connection
                        throw new SocketException((int)SocketError.ConnectionReset);
                    }
                    // Bytes already buffered are read in one more call. Example: 5 bytes first,
                    // Available 12, so the buffer is 17. The second Receive may return fewer
                    // bytes, so receivedSize counts only the bytes actually read.
                    int remainingFrame = socket.Available;
                    byte[] receiveBuff = new byte[minFrameSize + remainingFrame];
                    System.Buffer.BlockCopy(receiveBuf1, 0, receiveBuff, 0, minFrameSize);
                    int receivedSize = minFrameSize;
                    if (remainingFrame > 0) {
                        byte[] receiveBuf2 = new byte[remainingFrame];
                        //received remaining frames
                        receivedSize += socket.Receive(receiveBuf2);
                        System.Buffer.BlockCopy(receiveBuf2, 0, receiveBuff, minFrameSize, receivedSize - minFrameSize);
                    }

                    // The bytes of an incomplete trailing character stay inside the decoder and
                    // are joined to the next chunk.
                    char[] chars = new char[utf8Decoder.GetCharCount(receiveBuff, 0, receivedSize)];
                    int charCount = utf8Decoder.GetChars(receiveBuff, 0, receivedSize, chars, 0);
                    receivedDataChunk(new string(chars, 0, charCount));
                }
                catch (SocketException e)
                {
                    Debug.LogWarning(this.GetType().Name + " : startReceiver() : " + e.Message + " : " + e.StackTrace);
                    // FORCE_CLOSE means closeSocket already reported the status, so no
                    // DISCONNECTED follows.
                    if (connectionStatus != MessageUtils.ConnectionStatus.FORCE_CLOSE)
                    {
                        ConnectionLost();
                    }
                    return;
                }
                catch (Exception e)
                {
                    Debug.LogWarning(this.GetType().Name + " : startReceiver() : " + e.Message + " : " + e.StackTrace);
                    if (connectionStatus != MessageUtils.ConnectionStatus.FORCE_CLOSE)
                    {
                        ConnectionLost();
                    }
                    return;
                }
            }
		}

        private void receivedDataChunk(string messageChunk)
        {
            // Chunk boundaries bear no relation to message boundaries, so text accumulates here
            // until a delimiter appears.
            messageData += messageChunk;

            // Heartbeat Acknowledged on chunk longer than 30 characters
            if (messageChunk.Length > 30)
            {
                // Any chunk over 30 characters counts as a heartbeat answer, not only a reply to
                // the heartbeat itself.
                HeartbeatHandler.Instance.gotResponse();
            }

            // Example with delimiter D: "abcDxyDq" delivers "abc" and then "xy", and leaves "q"
            // waiting.
            while (messageData.Contains(MessageUtils.Delimiter))
            {
                int index = messageData.IndexOf(MessageUtils.Delimiter, StringComparison.Ordinal);
                string message = messageData.Substring(0, index);
                messageData = messageData.Substring(index + MessageUtils.Delimiter.Length);
                messageReceived(message);
            }
        }

        private void messageReceived(string message)
        {
            // A receiver must be set through setMessageReceiver before messages arrive. A null one
            // throws here, and the receive loop catches that and treats it as a lost connection.
            messageReceiver(message);
        }
    }
}
