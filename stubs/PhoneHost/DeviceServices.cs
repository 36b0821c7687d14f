// Stands in for the device services the Android head registers (eBill.Droid's plugins and the
// Xamarin.Essentials calls behind IS.Essentials): secure storage kept in a JSON file of the data
// folder, the app's version, the device, its theme support, and documents saved to files whose
// path is printed instead of opening a viewer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using eBill.ViewModels.Document;
using eBill.ViewModels.Logging;
using IS.AnimationUtilities;
using IS.Essentials;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>The device's key store, kept in secure-storage.json in the data folder.</summary>
    public sealed class FileSecureStorage : ISecureStorage
    {
        readonly string _path;
        readonly object _gate = new object();

        public FileSecureStorage(string dataDir) => _path = Path.Combine(dataDir, "secure-storage.json");

        Dictionary<string, string> Read() => File.Exists(_path)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(_path)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();

        void Change(Action<Dictionary<string, string>> change)
        {
            lock (_gate)
            {
                var values = Read();
                change(values);
                File.WriteAllText(_path, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        public Task<IDictionary<string, string>> GetValues(IEnumerable<string> keys)
        {
            lock (_gate)
            {
                var values = Read();
                return Task.FromResult<IDictionary<string, string>>(keys.Where(values.ContainsKey).ToDictionary(key => key, key => values[key]));
            }
        }

        public Task SaveValues(IDictionary<string, string> values)
        {
            Change(stored =>
            {
                foreach (var value in values)
                    stored[value.Key] = value.Value;
            });
            return Task.CompletedTask;
        }

        public Task SaveValue(string key, string value) => SaveValues(new Dictionary<string, string> { [key] = value });

        public void ClearValue(string key) => Change(stored => stored.Remove(key));
    }

    /// <summary>The installed app's version: the version of the app's assembly.</summary>
    public sealed class AppVersionInfo : IAppVersionInfo
    {
        readonly Assembly _app;

        public AppVersionInfo(Assembly app) => _app = app;

        public string CurrentVersion => _app.GetName().Version.ToString(3);
    }

    /// <summary>The device: this machine, running the platform the host plays.</summary>
    public sealed class PhoneDeviceInfo : IDeviceInfo
    {
        public string Manufacturer => "PhoneHost";
        public string Model => Environment.MachineName;
        public string OperatingSystemName => Device.RuntimePlatform;
        public string OperatingSystemVersion => Environment.OSVersion.Version.ToString();
    }

    /// <summary>The host's platform reports its own light or dark theme (Device.PlatformServices.RequestedTheme).</summary>
    public sealed class NativeThemeChecker : INativeThemeChecker
    {
        public bool NativelySupportsAppThemes => true;
    }

    /// <summary>Animations run: no setting here turns them off.</summary>
    public sealed class AnimationHelper : IAnimationHelper
    {
        public bool ShouldAnimate() => true;
    }

    /// <summary>Saves documents as files; showing one prints its path, where a phone opens a viewer.</summary>
    public sealed class DocumentHandler : IDocumentHandler
    {
        readonly ILogger _logger;

        public DocumentHandler(ILogger logger) => _logger = logger;

        /// <summary>Where the host prints what it opens.</summary>
        public Action<string> Show { get; set; } = text => { };

        public async Task<string> SaveFileAsync(string filename, byte[] bytes)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                await File.WriteAllBytesAsync(filename, bytes);
                return filename;
            }
            catch (Exception ex)
            {
                _logger.Log(new LogEntry(LogSeverity.Warning, "DocumentHandling", "Failed to save a file.", ex));
                return string.Empty;
            }
        }

        public Task<bool> ShowFile(string filename, string contentType)
        {
            if (!File.Exists(filename) || contentType == "application/html")
                return Task.FromResult(false);
            Show($"-> opens {filename} ({contentType})");
            return Task.FromResult(true);
        }

        public Task<bool> CheckFileExistsAsync(string filename) => Task.FromResult(File.Exists(filename));
    }
}
