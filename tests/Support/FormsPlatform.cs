// Stands in for Xamarin.Forms' platform (Forms.Init) in tests: the calling thread is the UI
// thread, so what is sent to the main thread runs at once; what tests never reach throws.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace eBill.Tests.Support
{
    /// <summary> Tests that touch Xamarin.Forms' static state run alone, one after another. </summary>
    [CollectionDefinition("Xamarin.Forms", DisableParallelization = true)]
    public class FormsCollection { }

    public sealed class FormsPlatform : IPlatformServices, ISystemResourcesProvider
    {
        static FormsPlatform _current;

        public static void Init()
        {
            if (_current != null) return;
            var platform = _current = new FormsPlatform();
            Device.PlatformServices = platform;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        public bool IsInvokeRequired => false;
        public void BeginInvokeOnMainThread(Action action) => action();
        public string RuntimePlatform => Device.Android;
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }
}
