/*
 * Holds device details in one shared instance. SetDeviceData fills the properties from Unity's
 * SystemInfo, Screen and Application.platform. toJSON serializes the whole instance with
 * Newtonsoft.Json, and ClearData resets every property to an empty string.
 */
using UnityEngine;

namespace CommonLib
{
    public class DeviceData
    {
        /// <summary>
        /// Created once when the class is first used, so every caller reads and writes the same
        /// properties.
        /// </summary>
        private static DeviceData instance = new DeviceData();
        public static DeviceData Instance { get{ return instance; } }

        public string deviceId { get; set; }
        public string model { get; set; }
        public string manufacturer { get; set; }
        public string os { get; set; }
        public string osVersion { get; set; }
        public string screenSize { get; set; }

        /// <summary>
        /// Every public property is serialized, so the JSON keys are the property names as written.
        /// </summary>
        public string toJSON()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public void ClearData()
        {
            deviceId = "";
            model = "";
            manufacturer = "";
            os = "";
            osVersion = "";
            screenSize = "";
        }

        public void SetDeviceData()
        {
            deviceId = SystemInfo.deviceUniqueIdentifier;
            model = SystemInfo.deviceModel;
            manufacturer = SystemInfo.deviceModel;
            osVersion = SystemInfo.operatingSystem;
            // Width comes first, so a 1080 by 1920 screen gives "1080x1920".
            screenSize = Screen.width+"x"+Screen.height;

            // Only Android and the iPhone player get named values; every other platform, the
            // editor included, is reported as "Desktop".
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    os = "Android";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    os = "iOS";
                    break;
                default:
                    os = "Desktop";
                    break;
            }
        }
    }
}
