// The Xamarin.Forms platform of the whole test process: PhoneHost's platform, whose one UI thread
// lives as long as the process, as a phone's main thread does. Tests that start the App and tests
// of pages and controls share it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Reactive.Bindings;
using Xunit;
using Platform = PhoneHost.Platform;

namespace eBill.Tests.Support
{
    /// <summary> Tests that touch Xamarin.Forms' static state run alone, one after another. </summary>
    [CollectionDefinition("Xamarin.Forms", DisableParallelization = true)]
    public class FormsCollection { }

    public static class FormsPlatform
    {
        /// <summary>
        /// Forms.Init, before any test runs: ReactiveProperty binds its UI scheduler to the first
        /// thread with a synchronization context that makes one, which must be the UI thread, not
        /// a test thread.
        /// </summary>
        [ModuleInitializer]
        internal static void Start()
        {
            var platform = Platform.Init(Path.Combine(Path.GetTempPath(), "ebill-tests-files"));
            platform.Invoke(UIDispatcherScheduler.Initialize);
        }

        /// <summary> The platform is set up when the tests load; this only names that a test needs it. </summary>
        public static void Init() { }

        /// <summary> Runs code on the UI thread, where pages and view models live, and waits for it. </summary>
        public static void OnUi(Action action) => Platform.Current.Invoke(action);

        /// <summary> Waits until nothing is queued or running on the UI thread. </summary>
        public static void WaitIdle()
        {
            while (!Platform.Current.IsIdle)
                Thread.Sleep(10);
        }
    }
}
