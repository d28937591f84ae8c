/*
 * Static helpers that turn strings into UTF-8 bytes and back, and objects into JSON text and back
 * through Newtonsoft.Json, plus callback delegate types and a global switch for signal-strength
 * logging.
 */
using System.Text;

namespace CommonLib{
    public class CommonUtils {
		
		public delegate void GenericCallback (); 

		public delegate void GenericCallbackWithData (object data);

		public static  bool SHOW_SIGNAL_LOGS = false;

        public static string byteArrayToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        public static byte[] stringToByteArray(string data)
        {
            return Encoding.UTF8.GetBytes(data);
        }

        /// <summary>
        /// With no target type given, Newtonsoft returns an untyped JSON object graph rather than
        /// an instance of a specific class.
        /// </summary>
        public static object JsonToObject(string jsonString){
			return Newtonsoft.Json.JsonConvert.DeserializeObject(jsonString);
		}

		public static string ObjectToJson(object dataObj){
			return Newtonsoft.Json.JsonConvert.SerializeObject(dataObj);
		}
	} 
}
