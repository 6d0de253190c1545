// Stand-in for Android's log (Android.Util.Log in Mono.Android). On the device, what the app's
// plug-ins show outside the page (toasts, the loading indicator, notifications, shared files,
// opened addresses, services) is written here as a line of its own, under a tag that says what it is.
using System;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>Stand-in only: the device listens here; with no listener lines go to the console.</summary>
        public static event Action<string, string> Logged;

        public static int Info(string tag, string msg)
        {
            var logged = Logged;
            if (logged != null)
                logged(tag, msg);
            else
                Console.WriteLine("[" + tag + "] " + msg);
            return 0;
        }
    }
}
