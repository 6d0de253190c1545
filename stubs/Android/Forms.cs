// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity) and for the
// Android entry point of Xamarin.Essentials (Platform.Init). Forms.Init installs a headless
// Xamarin.Forms platform: no renderers; the device shows the pages as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Call on the UI thread: its SynchronizationContext becomes the main thread that
        /// Device.BeginInvokeOnMainThread posts to.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
            Device.PlatformServices = new HeadlessPlatformServices(SynchronizationContext.Current);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }
    }

    class HeadlessPlatformServices : IPlatformServices
    {
        readonly SynchronizationContext _Ui;
        readonly Thread _UiThread;
        static readonly HttpClient _Http = new HttpClient();

        public HeadlessPlatformServices(SynchronizationContext ui)
        {
            _Ui = ui;
            _UiThread = Thread.CurrentThread;
        }

        public bool IsInvokeRequired => _Ui != null && Thread.CurrentThread != _UiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This stub always reports the light theme, where Xamarin.Forms on Android follows the
        /// device's light or dark mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            if (_Ui == null)
                action();
            else
                _Ui.Post(_ => action(), null);
        }

        public Ticker CreateTicker() => new HeadlessTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 16;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _Http.GetStreamAsync(uri);

        /// <summary>
        /// This stub throws for isolated storage, where Xamarin.Forms on Android returns a store
        /// for the app.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform");

        /// <summary>
        /// The URI is only logged here, where Xamarin.Forms on Android opens it with a view intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => global::Android.Util.Log.Info("OpenUri", uri.ToString());

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => global::Android.Util.Log.Info("App", "quit");

        /// <summary>
        /// Size is a fixed cap of at most 100 by 40 here, not a measurement of a native view as on
        /// Android.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
    }

    /// <summary>Drives animations: about 60 signals a second on the UI thread while enabled.</summary>
    class HeadlessTicker : Ticker
    {
        readonly HeadlessPlatformServices _Services;
        Timer _Timer;

        public HeadlessTicker(HeadlessPlatformServices services) { _Services = services; }

        protected override void EnableTimer()
        {
            _Timer = new Timer(_ => _Services.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _Timer?.Dispose();
            _Timer = null;
        }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>Keeps Application.Properties in a file in the app-data folder, each value with its type.</summary>
    class PropertiesDeserializer : IDeserializer
    {
        static readonly object _Lock = new object();

        static string FilePath => Path.Combine(global::Android.Content.Context.AppDataDir, "PropertyStore.forms");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (_Lock)
            {
                IDictionary<string, object> properties = null;
                if (File.Exists(FilePath))
                {
                    using (var stream = File.OpenRead(FilePath))
                        properties = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                }
                return Task.FromResult(properties ?? new Dictionary<string, object>());
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (_Lock)
            {
                Directory.CreateDirectory(global::Android.Content.Context.AppDataDir);
                var temp = FilePath + ".tmp";
                using (var stream = File.Create(temp))
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
                if (File.Exists(FilePath))
                    File.Delete(FilePath);
                File.Move(temp, FilePath);
            }
            return Task.CompletedTask;
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                                        Device.Styles.CaptionStyleKey, Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey })
                resources[key] = new Style(typeof(Label));
            return resources;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Xamarin.Forms also sets up the platform and shows the main page here, but this stub only
        /// sets Application.Current and runs the start handler.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application ?? throw new ArgumentNullException(nameof(application));
            // Application.SendStart is internal: it runs the app's OnStart, as Android's OnStart does.
            typeof(Application).GetMethod("SendStart", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(application, null);
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, Bundle bundle)
        {
            // Xamarin.Essentials also registers lifecycle callbacks to follow later activities,
            // but in this stub CurrentActivity stays the activity passed in.
            CurrentActivity = activity;
        }
    }
}
