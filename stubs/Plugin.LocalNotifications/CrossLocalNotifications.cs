// Stand-in for Plugin.LocalNotifications (Xam.Plugins.Notifier): CrossLocalNotifications.Current.Show and
// LocalNotificationsImplementation.NotificationIconId, the members the app calls. On the device a notification
// is the line Log.Info("Notification", "<id>: <title> - <body>").
using Android.Util;

namespace Plugin.LocalNotifications
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id = 0);
    }

    public static class CrossLocalNotifications
    {
        public static ILocalNotifications Current { get; } = new LocalNotificationsImplementation();
    }

    public class LocalNotificationsImplementation : ILocalNotifications
    {
        /// <summary>The drawable shown with each notification (set by the Android head).</summary>
        public static int NotificationIconId { get; set; }

        public void Show(string title, string body, int id = 0)
        {
            Log.Info("Notification", $"{id}: {title} - {body}");
        }
    }
}
