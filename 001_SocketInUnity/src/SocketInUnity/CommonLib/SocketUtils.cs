/*
 * Process-wide socket settings kept in static fields behind properties: host and port start unset
 * (null and 0), and automatic reconnection starts enabled.
 */
namespace CommonLib
{
    public class SocketUtils
    {
        private static int port;
        private static string host;
        private static bool autoReconnect = true;

        public static int Port
        {
            get { return port; }
            set { port = value; }
        }

        public static string Host
        {
            get { return host; }
            set { host = value; }
        }

        public static bool AutoReconnect
        {
            get { return autoReconnect; }
            set { autoReconnect = value; }
        }
    }
}
