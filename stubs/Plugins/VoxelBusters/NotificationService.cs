// Stand-in for VoxelBusters Native Plugins' notification service (VoxelBusters.NativePlugins.NotificationService, CrossPlatformNotification): no push service here.
using System.Collections;

namespace VoxelBusters.NativePlugins
{
    public delegate void RegisterForRemoteNotificationCompletion(string deviceToken, string error);

    public delegate void ReceivedNotificationResponse(CrossPlatformNotification notification);

    /// <summary>No push service here: nothing raises these events.</summary>
    public static class NotificationService
    {
        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;
    }

    public class CrossPlatformNotification
    {
        public IDictionary UserInfo { get; set; }
    }
}
