// Stand-in for Android.Content.Context, Intent and ActivityFlags (Mono.Android). Here the context
// also plays Android's activity manager: StartActivity creates the activity named by the intent and
// calls its OnCreate; StartService/StopService create and drive the service (one instance per class).
using System;
using System.Collections.Generic;
using System.IO;
using Android.OS;
using Android.Util;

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

        static readonly Dictionary<Type, Android.App.Service> _Services = new Dictionary<Type, Android.App.Service>();

        /// <summary>Stand-in only: the services started and not yet stopped.</summary>
        public static int RunningServiceCount { get { lock (_Services) return _Services.Count; } }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        /// <summary>
        /// An intent naming an activity class creates it and calls OnCreate; a chooser or send intent
        /// stands for the system's share sheet and prints the shared file.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null)
            {
                var activity = (Android.App.Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                activity.Create(null);
                return;
            }
            var shared = intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent : intent;
            if (shared != null && shared.Action == Intent.ActionSend)
                Log.Info("Share", (shared.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri)?.Path ?? shared.GetStringExtra(Intent.ExtraText));
            else
                throw new InvalidOperationException("No activity found to handle intent " + intent.Action);
        }

        /// <summary>Creates the service on the first start (OnCreate), then calls OnStartCommand.</summary>
        public virtual ComponentName StartService(Intent service)
        {
            Android.App.Service instance;
            bool created = false;
            lock (_Services)
            {
                if (!_Services.TryGetValue(service.ComponentType, out instance))
                {
                    instance = (Android.App.Service)Activator.CreateInstance(service.ComponentType);
                    _Services[service.ComponentType] = instance;
                    created = true;
                }
            }
            if (created)
            {
                Log.Info("Service", "started " + service.ComponentType.Name);
                instance.OnCreate();
            }
            instance.OnStartCommand(service, 0, instance.NextStartId());
            return new ComponentName();
        }

        /// <summary>Stops a running service (OnDestroy); false when it was not running.</summary>
        public virtual bool StopService(Intent name)
        {
            Android.App.Service instance;
            lock (_Services)
            {
                if (!_Services.TryGetValue(name.ComponentType, out instance))
                    return false;
                _Services.Remove(name.ComponentType);
            }
            instance.OnDestroy();
            Log.Info("Service", "stopped " + name.ComponentType.Name);
            return true;
        }
    }

    public class ComponentName
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        GrantReadUriPermission = 1
    }

    public class Intent : IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Dictionary<string, object> _Extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }

        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public string Action { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>Stand-in only: the activity or service class this intent names.</summary>
        public Type ComponentType { get; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string name, string value) { _Extras[name] = value; return this; }
        public Intent PutExtra(string name, IParcelable value) { _Extras[name] = value; return this; }
        public string GetStringExtra(string name) { return _Extras.TryGetValue(name, out var v) ? v as string : null; }
        public IParcelable GetParcelableExtra(string name) { return _Extras.TryGetValue(name, out var v) ? v as IParcelable : null; }
    }
}

namespace Android.Net
{
    public class Uri : Android.OS.IParcelable
    {
        readonly string _Text;

        Uri(string text) { _Text = text; }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        /// <summary>The path part: for file://x the local path x.</summary>
        public string Path
        {
            get
            {
                return System.Uri.TryCreate(_Text, UriKind.Absolute, out var u) ? u.LocalPath : _Text;
            }
        }

        public override string ToString() { return _Text; }
    }
}
