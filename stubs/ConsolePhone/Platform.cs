// Stand-in for the phone (Xamarin.Forms' platform and renderers are not rebuilt): the platform services, a main-thread queue with its SynchronizationContext, device info, system resources, and Application.Properties kept in the phone's storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ConsolePhone
{
    /// <summary>The main thread's work: posted actions and timers, run by whoever pumps (the phone's main thread).</summary>
    public sealed class MainQueue : SynchronizationContext
    {
        private readonly object _lock = new object();
        private readonly Queue<Action> _posted = new Queue<Action>();
        private readonly List<(DateTime Due, long Seq, Action Action)> _timers = new List<(DateTime, long, Action)>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        private long _seq;
        private int _operations;
        private int _mainThread = -1;

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _mainThread;
        /// <summary>Async void methods started on the main thread and not finished yet.</summary>
        public int Operations => Volatile.Read(ref _operations);

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (!IsInvokeRequired) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            Enqueue(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) throw new TargetInvocationException(error);
        }
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public void Enqueue(Action action) { lock (_lock) _posted.Enqueue(action); _signal.Set(); }
        public void Schedule(TimeSpan delay, Action action)
        {
            lock (_lock) _timers.Add((DateTime.UtcNow + delay, _seq++, action));
            _signal.Set();
        }

        /// <summary>Makes the calling thread the main thread and drops work left from an earlier run.</summary>
        public void Attach(bool clear)
        {
            _mainThread = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
            if (!clear) return;
            lock (_lock) { _posted.Clear(); _timers.Clear(); }
            Interlocked.Exchange(ref _operations, 0);
        }

        private Action Take()
        {
            lock (_lock)
            {
                if (_posted.Count > 0) return _posted.Dequeue();
                if (_timers.Count == 0) return null;
                var next = _timers.OrderBy(t => t.Due).ThenBy(t => t.Seq).First();
                if (next.Due > DateTime.UtcNow) return null;
                _timers.Remove(next);
                return next.Action;
            }
        }

        /// <summary>Runs work for at least <paramref name="least"/>, then until nothing ran for
        /// <paramref name="quiet"/> while <paramref name="busy"/> is false, at most <paramref name="most"/>.</summary>
        public void Run(TimeSpan least, TimeSpan quiet, TimeSpan most, Func<bool> busy, Action<Action> run)
        {
            Attach(false);
            var start = DateTime.UtcNow;
            var lastWork = start;
            while (true)
            {
                var action = Take();
                if (action != null) { run(action); lastWork = DateTime.UtcNow; continue; }
                var now = DateTime.UtcNow;
                if (now - start >= least + most) return;
                if (now - start >= least && now - lastWork >= quiet && !busy()) return;
                _signal.WaitOne(10);
            }
        }
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Phone.Queue.IsInvokeRequired;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// RequestedTheme is fixed at Light, whereas the platform reports the system's current
        /// light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => Phone.Queue.Enqueue(action);
        public Ticker CreateTicker() => new QueueTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Header => 46, NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12,
            _ => 14,
        };
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// The returned task always yields a null stream, whereas the platform downloads the
        /// content at the URI, so images and other sources loaded from a URI get no data here.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();
        /// <summary>
        /// The URI is not opened, unlike on the platform; only an "OPEN" line with the URI goes to
        /// Phone.Event.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.Event("OPEN " + uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick() { if (callback()) Phone.Queue.Schedule(interval, Tick); }
            Phone.Queue.Schedule(interval, Tick);
        }
        /// <summary>
        /// Nothing is closed here, unlike the platform, which ends the app; only "QUIT" goes to
        /// Phone.Event.
        /// </summary>
        public void QuitApplication() => Phone.Event("QUIT");
        /// <summary>
        /// Views are not measured, unlike on the platform: every view asks for at most 100 by 20,
        /// or less where a constraint is smaller. With infinite constraints that gives 100x20, and
        /// with a width limit of 60 it gives 60x20.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));
    }

    /// <summary>Animations are switched off (as with the system's animation scale at 0): they jump to their end.</summary>
    internal sealed class QueueTicker : Ticker
    {
        private bool _on;
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { if (!_on) { _on = true; Phone.Queue.Schedule(TimeSpan.FromMilliseconds(16), Tick); } }
        protected override void DisableTimer() => _on = false;
        private void Tick() { if (!_on) return; SendSignals(); if (_on) Phone.Queue.Schedule(TimeSpan.FromMilliseconds(16), Tick); }
    }

    internal sealed class PhoneInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed at 1080x1920 pixels, or 360x640 at scale 3, whereas the platform
        /// reads these from the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// The dictionary comes back empty, whereas the platform's provider fills in the
        /// Device.Styles keys.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Application.Properties in properties.json in the phone's storage: key -> [type, JSON value].</summary>
    internal sealed class PropertiesStore : IDeserializer
    {
        private static string File => Path.Combine(Phone.AppStorage, "properties.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            var result = new Dictionary<string, object>();
            if (System.IO.File.Exists(File))
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File)))
                {
                    var type = Type.GetType(pair.Value[0]) ?? AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType(pair.Value[0])).FirstOrDefault(t => t != null);
                    if (type != null) result[pair.Key] = JsonSerializer.Deserialize(pair.Value[1], type);
                }
            return Task.FromResult<IDictionary<string, object>>(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Phone.AppStorage);
            var data = properties.Where(p => p.Value != null).ToDictionary(p => p.Key,
                p => new[] { p.Value.GetType().FullName, JsonSerializer.Serialize(p.Value, p.Value.GetType()) });
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(data));
            return Task.CompletedTask;
        }
    }

    /// <summary>The application's isolated storage: a folder in the phone's storage.</summary>
    internal sealed class FolderStore : IIsolatedStorageFile
    {
        private static string Full(string path) => Path.Combine(Phone.StorageFolder, "isolated", path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(System.IO.File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
