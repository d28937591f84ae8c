// Stand-in for Unity's UnityEngine.Application, SystemInfo and Screen: the desktop player's values.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isMobilePlatform { get { return false; } }

        /// <summary>Where saved data lives: the folder that UNITY_PERSISTENT_DATA_PATH names, or one under the user's data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ChessEra");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }
}
