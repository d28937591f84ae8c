// Stand-in for VoxelBusters Native Plugins' notification service (VoxelBusters.NativePlugins.NotificationService, CrossPlatformNotification): no push service here.
using System.Collections;

namespace VoxelBusters.NativePlugins
{
    public delegate void RegisterForRemoteNotificationCompletion(string deviceToken, string error);

    public delegate void ReceivedNotificationResponse(CrossPlatformNotification notification);

    /// <summary>Nothing raises these events unless a test does, through the Raise methods.</summary>
    public static class NotificationService
    {
        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;

        /// <summary>For a test: what the push service would say once the device has registered.</summary>
        public static void RaiseDidFinishRegisterForRemoteNotification(string deviceToken, string error)
        {
            if (DidFinishRegisterForRemoteNotificationEvent != null)
            {
                DidFinishRegisterForRemoteNotificationEvent(deviceToken, error);
            }
        }

        /// <summary>For a test: a remote notification arriving while the app runs.</summary>
        public static void RaiseDidReceiveRemoteNotification(CrossPlatformNotification notification)
        {
            if (DidReceiveRemoteNotificationEvent != null)
            {
                DidReceiveRemoteNotificationEvent(notification);
            }
        }
    }

    public class CrossPlatformNotification
    {
        public IDictionary UserInfo { get; set; }
    }
}
