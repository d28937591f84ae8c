// Stand-in for Unity's UnityEngine.Application, SystemInfo, Screen, QualitySettings and GUIUtility: the desktop player's values.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    [Flags]
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        /// <summary>A desktop player asks no permission: camera and microphone are granted.</summary>
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.MarkDone();
            return operation;
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool isMobilePlatform { get { return false; } }

        public static string version { get { return "1.0"; } }

        public static bool runInBackground { get; set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Where the game's data lives: the folder that UNITY_DATA_PATH names, else the program's folder.</summary>
        public static string dataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                return string.IsNullOrEmpty(path) ? AppContext.BaseDirectory : path;
            }
        }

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

        /// <summary>Asks the player to quit: sets StandIn.QuitRequested (the Host stops its frames).</summary>
        public static void Quit() { StandIn.QuitRequested = true; }

        /// <summary>No browser here: logs the address.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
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

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard: a plain string here.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
