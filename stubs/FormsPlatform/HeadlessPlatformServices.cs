// Stand-in for the phone platform (what Forms.Init and the renderers do), without pixels:
// Device.PlatformServices (runtime platform, timers, main-thread work, assemblies) and Device.Info.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    /// <summary>IPlatformServices with no UI: main-thread work runs inline.</summary>
    sealed class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        readonly string _storage;

        public HeadlessPlatformServices(string runtimePlatform, string storage)
        {
            RuntimePlatform = runtimePlatform;
            _storage = storage;
        }

        public string RuntimePlatform { get; }

        /// <summary>
        /// Always false in this stub, so Forms never marshals calls; a real platform gives true
        /// when called off its UI thread.
        /// </summary>
        public bool IsInvokeRequired => false;

        /// <summary>
        /// Fixed to Light here, where a real platform reports the device's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// Runs the action at once on the caller's thread, where a real platform queues it to the
        /// UI thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new HeadlessTicker();

        // DependencyService scans these once, at its first Get. Xamarin.Forms.Xaml must be among them:
        // its [assembly: Dependency(typeof(ResourcesLoader))] serves <ResourceDictionary Source="..."/>.
        public Assembly[] GetAssemblies()
        {
            var xaml = typeof(Xamarin.Forms.Xaml.Extensions).Assembly;
            var all = AppDomain.CurrentDomain.GetAssemblies();
            return all.Contains(xaml) ? all : all.Concat(new[] { xaml }).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 14;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 18;
                default: return 14;
            }
        }

        /// <summary>
        /// Gives Color.Default for every name, unlike real platforms, which look up system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            if (uri.IsFile)
            {
                return File.OpenRead(uri.LocalPath);
            }
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        // UriImageSource keeps its download cache here (asked once, when the first one is made).
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(_storage);

        /// <summary>
        /// Does nothing here, where a real platform opens the URI with the system.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
        }

        /// <summary>
        /// The callback runs on a thread-pool thread here, not on the main thread as on real
        /// platforms.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }, null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
        }

        // Only called when something measures platform-enabled views; no layout is done here.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 20));
    }

    /// <summary>The app's isolated storage: a folder.</summary>
    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public FolderStorage(string root) => _root = root;

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Animation ticks every 16 ms.</summary>
    sealed class HeadlessTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() =>
            _timer = new Timer(_ => SendSignals(), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A 360x640 phone screen at scale 3.</summary>
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }
}
