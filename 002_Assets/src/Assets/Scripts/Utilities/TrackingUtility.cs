using UnityEngine;

/// <summary>
/// Analytics events. The analytics service is outside the project: the event is written to the log and not sent.
/// </summary>
public class TrackingUtility
{
    private static TrackingUtility instance = new TrackingUtility();

    public static TrackingUtility Instance
    {
        get
        {
            return instance;
        }
    }

    public void LogEvent(string eventName, string screenName, string className = "", string value1 = "", string value2 = "", string value3 = "")
    {
        Debug.Log("TrackingUtility: " + eventName + " [" + screenName + "|" + className + "|" + value1 + "|" + value2 + "|" + value3 + "]");
    }
}
