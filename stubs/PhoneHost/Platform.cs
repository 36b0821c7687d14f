// Stands in for Xamarin.Forms.Platform.Android: Forms.Init and the platform services a phone gives
// Xamarin.Forms (the main looper as one UI thread with a queue, timers, the animation ticker, the
// screen's DeviceInfo, named sizes and the system styles), here in a console program.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class Platform : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly HashSet<Timer> _timers = new HashSet<Timer>();
        readonly Thread _thread;
        string _storageDir;
        int _pending;

        public static Platform Current { get; private set; }

        /// <summary>Raised on the UI thread for an exception that nothing caught there (a crash on a phone).</summary>
        public event Action<Exception> Crashed;
        public event Action<Uri> UriOpened;
        public event Action QuitRequested;

        Platform(string storageDir)
        {
            // The phone's language: the machine's, or US English where the machine names none.
            if (CultureInfo.CurrentCulture.Equals(CultureInfo.InvariantCulture))
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            _storageDir = storageDir;
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        /// <summary>Forms.Init, as an activity does before LoadApplication; the UI thread is made once per process.</summary>
        public static Platform Init(string storageDir)
        {
            var first = Current == null;
            Current = Current ?? new Platform(storageDir);
            // Each app started keeps its files in its own folder.
            Current._storageDir = storageDir;
            Device.PlatformServices = Current;
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(new List<string>());
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            if (first)
                Current.Invoke(() => Registrar.RegisterAll(Array.Empty<Type>()));
            return Current;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // Unlike Android, where an uncaught exception on the main thread ends the
                    // process, this loop raises the event and goes on to the next queued action.
                    Crashed?.Invoke(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        /// <summary>True while nothing is queued or running on the UI thread.</summary>
        public bool IsIdle => Volatile.Read(ref _pending) == 0;

        public bool IsInvokeRequired => Thread.CurrentThread != _thread;

        public void BeginInvokeOnMainThread(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        /// <summary>Runs the function on the UI thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (!IsInvokeRequired)
                return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try { done.SetResult(function()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return true; });

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (_timers) { _timers.Remove(timer); timer.Dispose(); }
            }));
            lock (_timers) _timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new FrameTicker(this);

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, while Android reports Dark when the system's night mode is
        /// on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>The sizes an Android phone gives each named size, in scaled units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Default:
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>No native view measures here: a view asks for one text line's height, as wide as it may be.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Android measures the native control here; this stub gives every view at most 20
            // units of height, and 100 units of width when the width is unbounded.
            var size = new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, Math.Min(heightConstraint, 20));
            return new SizeRequest(size, size);
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage(_storageDir);

        /// <summary>
        /// Android opens the address with a view intent; this stub only raises the event.
        /// </summary>
        public void OpenUriAction(Uri uri) => UriOpened?.Invoke(uri);

        public void QuitApplication() => QuitRequested?.Invoke();

        sealed class UiContext : SynchronizationContext
        {
            readonly Platform _platform;

            public UiContext(Platform platform) => _platform = platform;

            public override void Post(SendOrPostCallback d, object state) => _platform.BeginInvokeOnMainThread(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _platform.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Animation frames, about 60 a second, delivered on the UI thread.</summary>
        sealed class FrameTicker : Ticker
        {
            readonly Platform _platform;
            Timer _timer;

            public FrameTicker(Platform platform) => _platform = platform;

            /// <summary>
            /// A fixed 16 ms timer, not the display-synced frame callbacks Android uses.
            /// </summary>
            protected override void EnableTimer() =>
                _timer = new Timer(_ => _platform.BeginInvokeOnMainThread(() => SendSignals(-1)), null, 0, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>A 360 by 640 portrait phone screen at three pixels a unit.</summary>
        sealed class ScreenInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes and an orientation that never changes, unlike Android, which reads the
            /// real display metrics and follows rotation.
            /// </summary>
            public ScreenInfo() => CurrentOrientation = DeviceOrientation.Portrait;

            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>The Device.Styles entries, as the platform's resources provider gives them.</summary>
        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Fixed font sizes here, while Android builds these styles from the text appearances
            /// of the device's theme.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };

            static Style LabelStyle(double fontSize) =>
                new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
        }

        /// <summary>The application's private files, in a folder of the data folder.</summary>
        sealed class AppStorage : IIsolatedStorageFile
        {
            readonly string _root;

            public AppStorage(string root) => _root = root;

            string PathOf(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
                Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }
    }
}
