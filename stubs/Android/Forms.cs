// Stand-in for the Android side of Xamarin.Forms (Xamarin.Forms.Platform.Android: Forms.Init and
// FormsAppCompatActivity) and of Rg.Plugins.Popup (Popup.Init): Forms runs on the main looper, and
// the loaded Application goes to whoever shows it (the phone).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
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
        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices(activity.GetType().Assembly);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        /// <summary>
        /// A phone's screen in portrait, 360 by 640 at 3 pixels each.
        /// </summary>
        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Always empty in this stub, where Forms on Android fills it with its system styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            readonly Assembly[] _assemblies;

            public PlatformServices(Assembly app)
            {
                // The app's assembly and all it references, as the Android build packs them.
                var found = new Dictionary<string, Assembly>();
                var pending = new Stack<Assembly>(new[] { app });
                while (pending.Count > 0)
                {
                    var assembly = pending.Pop();
                    if (!found.TryAdd(assembly.GetName().Name, assembly))
                        continue;
                    foreach (var name in assembly.GetReferencedAssemblies().Where(n => !found.ContainsKey(n.Name)))
                        pending.Push(Assembly.Load(name));
                }
                _assemblies = found.Values.ToArray();
            }

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Fixed at Light here; Forms on Android follows the phone's dark-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public Ticker CreateTicker() => new LooperTicker();
            public Assembly[] GetAssemblies() => _assemblies;

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // The element type and useOldSizes are ignored here, while Forms on Android uses
                // them to choose the size.
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    default: return 16;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return await new HttpClient().GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
            /// <summary>
            /// Throws in this stub, where Forms on Android opens the URI in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => Looper.MainLooper.Quit();
            /// <summary>
            /// Always zero here, where Forms on Android measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }

        /// <summary>
        /// The app's own storage (Forms keeps its image cache there), in the app's data folder.
        /// </summary>
        class AppStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".storage", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class LooperTicker : Ticker
        {
            Timer _timer;

            protected override void EnableTimer()
            {
                _timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application _application;
        bool _started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Raised when an activity loads its Application, for the screen that shows it.
        /// </summary>
        public static event Action<Application> ApplicationLoaded;

        protected void LoadApplication(Application application)
        {
            _application = application;
            ApplicationLoaded?.Invoke(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_started)
                _application.SendResume();
            else
                _application.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application.SendSleep();
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        // The phone shows PopupNavigation's stack itself, so there is nothing to set up.
        public static void Init(Android.Content.Context context, Bundle bundle)
        {
        }
    }
}
