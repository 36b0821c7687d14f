// Stands in for the platform implementation of Xamarin.Essentials on the phone, which the package's
// netstandard reference build leaves out (its members throw; a phone loads its platform's own build
// instead). This is that build for the stand-in phone (stubs/PhoneHost), with the members the app
// calls: files go under the data folder the host gives Platform.Init, addresses the launcher opens
// are handed to the host to show, and the network is always the Internet.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Platform.Init, as the Android head calls it when its activity starts: the app's data folder.</summary>
    public static class Platform
    {
        internal static string DataDirectory { get; private set; } = Path.Combine(Path.GetTempPath(), "PhoneHost");

        public static void Init(string dataDirectory)
        {
            DataDirectory = dataDirectory;
            var launched = Path.Combine(Directory.CreateDirectory(dataDirectory).FullName, "launched");
            VersionTracking.IsFirstLaunchEver = !File.Exists(launched);
            File.WriteAllText(launched, DateTime.UtcNow.ToString("o"));
        }
    }

    public static class FileSystem
    {
        /// <summary>The app's cache folder, "cache" in the data folder (as Android's Context.CacheDir).</summary>
        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(Platform.DataDirectory, "cache")).FullName;
    }

    public static class VersionTracking
    {
        /// <summary>Whether no launch was recorded in the data folder before this one.</summary>
        public static bool IsFirstLaunchEver { get; internal set; } = true;
    }

    public static class Launcher
    {
        /// <summary>Raised with each address opened, for the host to show as a phone opens its browser, dialer or map.</summary>
        public static event Action<Uri> Opened;

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Opened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>The stand-in phone is always online.</summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        /// <summary>Never raised: the stand-in phone's network does not change.</summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
