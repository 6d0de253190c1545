// Stand-in for Android.Content.Context (Mono.Android).
using System;
using System.IO;

namespace Android.Content
{
    public class Context
    {
        /// <summary>
        /// Stand-in only: the app's private data folder (files, database, saved properties). A
        /// setting: MILEREN_APP_DATA, else "appdata" under the working folder; the device and the
        /// tests may set it before the app starts.
        /// </summary>
        public static string AppDataDir { get; set; } =
            Environment.GetEnvironmentVariable("MILEREN_APP_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "appdata");
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
    }
}
