using System;
using System.Collections.Generic;

/// <summary>
/// Calls to the platform the app runs on. On this platform (a desktop program) the launch data is the program's
/// command line, in the URL-query form GlobalData.SetURLQuery reads ("u=...&p=...&server=...&port=...",
/// in one argument or several); there is no app store, no downloaded app and no vibration.
/// </summary>
public class BaseNativeCall {
    private static BaseNativeCall instance;

    private bool launchDataTaken;

    private BaseNativeCall () {
    }

    public static BaseNativeCall Instance {
        get {
            if (instance == null) {
                instance = new BaseNativeCall ();
            }
            return instance;
        }
    }

    public static void OnDestroy () {
        instance = null;
    }

    /// <summary>
    /// Hands the launch data to GlobalData; on a resume, new login data logs the player in at once.
    /// The command line is read once: it brings no new data on a resume.
    /// </summary>
    public void GetLaunchData (bool isResume) {
        if (launchDataTaken) {
            return;
        }
        launchDataTaken = true;

        List<string> queryList = new List<string> ();
        string[] args = Environment.GetCommandLineArgs ();
        for (int i = 1; i < args.Length; i++) {
            if (args[i].Contains ("=")) {
                queryList.Add (args[i]);
            }
        }
        if (queryList.Count == 0) {
            return;
        }

        string urlQuery = string.Join ("&", queryList);
        GlobalData.Instance.SetURLQuery (urlQuery);

        if (isResume && GlobalData.Instance.HasConfigValue ("u") && Scene0Controller.Instance != null) {
            Scene0Controller.Instance.SetupPlayerInfo (true, true);
        }
    }

    /// <summary>
    /// No app store here: no update is found.
    /// </summary>
    public void CheckForInAppUpdate () {
    }

    /// <summary>
    /// No downloaded app here: AppUpdatePopup opens the app's URL instead.
    /// </summary>
    public string GetDownloadedAppLocation () {
        return "";
    }

    public void InstallDownloadedApp () {
    }

    public void Vibrate (long milliseconds) {
    }
}
