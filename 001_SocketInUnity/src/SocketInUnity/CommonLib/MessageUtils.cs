/*
 * Shared messaging definitions: a static message delimiter that callers can change, enums for
 * connection status and signal strength, and delegate types for callbacks that receive one of
 * those values or a string payload.
 */
namespace CommonLib
{
    public class MessageUtils
    {
        private static string delimiter = "&&&&";

        public static string Delimiter {
			get { return delimiter; }
			set { delimiter = value; }
		}

		public enum ConnectionStatus
		{
			CONNECTED,
			DISCONNECTED,
			FORCE_CLOSE,
			VALIDATE_CONNECTION,
			NONE
		};

		public enum SignalStrength
		{
			EXCELLENT,
			GOOD,
			MEDIUM,
			POOR,
			DISCONNECTED
		}

		public delegate void SignalStrengthReceiver (SignalStrength signalStrength);

		public delegate void ConnectionStatusReceiver (ConnectionStatus status);

		public delegate void MessageReceiver (string payload);
    }
}
