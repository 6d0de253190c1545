// Stand-in for Android.App (Activity, Service, ActivityAttribute, ServiceAttribute and the service
// start enums), Android.OS (Bundle, IBinder, IParcelable) and Android.Content.PM.ConfigChanges of
// Mono.Android.
using System;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; set; }

        /// <summary>Stand-in only: what Android does to bring up an activity.</summary>
        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void Finish()
        {
        }
    }

    public abstract class Service : Context
    {
        int _StartId;

        internal int NextStartId() { return Interlocked.Increment(ref _StartId); }

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }
}

namespace Android.OS
{
    public interface IParcelable
    {
    }

    public interface IBinder
    {
    }

    public class Bundle : IParcelable
    {
    }
}

namespace Android.Runtime
{
    /// <summary>Marks the class that holds the resource ids (Resources/Resource.designer.cs).</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

// MainActivity imports Android.Widget and Android.Views and uses nothing from them: a namespace
// exists for a using only when it holds a type.
namespace Android.Widget
{
    static class NamespaceMarker
    {
    }
}

namespace Android.Views
{
    static class NamespaceMarker
    {
    }
}
