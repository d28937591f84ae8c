using System;
using System.IO;
using System.Threading;
using Xunit;

// The program's parts are singletons (SocketConnection, PlayerInfo, the stand-in's scene): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssemblyCSharp.Tests
{
    public static class TestSetup
    {
        /// <summary>Points the stand-in's saved data at a fresh folder of this test run.</summary>
        public static void UseFreshDataFolder()
        {
            // A new folder per call keeps preferences saved by an earlier test from reaching this
            // one.
            string path = Path.Combine(Path.GetTempPath(), "chessera-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", path);
            // Reload after the path changes so that saved preferences are read from the new
            // folder.
            UnityEngine.PlayerPrefs.Reload();
        }

        /// <summary>Waits until the condition holds, for at most the given time.</summary>
        public static bool WaitFor(Func<bool> condition, int millis = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(millis);
            // The condition is checked at least once, even when millis is zero.
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    // Returns false instead of throwing, so the caller's Assert reports the
                    // failure.
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
