// Stand-in for Unity's device queries: SystemInfo.batteryLevel (-1, unknown, unless the host sets
// it), the network reachability (Application.internetReachability), iOS notification settings
// (none unless set) and the on-screen keyboard (Open shows it; visible while the last one opened
// is active).
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }

    [System.Flags]
    public enum RemoteNotificationType
    {
        None = 0,
        Alert = 4,
    }

    public static class SystemInfo
    {
        public static float batteryLevel { get; set; } = -1f;
    }

    public static class NotificationServices
    {
        public static RemoteNotificationType enabledRemoteNotificationTypes { get; set; }
    }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard last;

        public bool active { get; set; }
        public string text { get; set; }

        public static bool visible { get { return last != null && last.active; } }

        public static TouchScreenKeyboard Open(string text)
        {
            last = new TouchScreenKeyboard { text = text, active = true };
            return last;
        }
    }
}
