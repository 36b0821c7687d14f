// Stands in for the Android head's MainActivity: creates the SimpleInjector container, registers
// the device services, and loads `new App(container)` as a phone does; the company-lookup gateway
// addresses of the app's configuration are pointed at the server given on the command line.
using System;
using System.IO;
using System.Linq.Expressions;
using eBill.Forms;
using eBill.Forms.Controls;
using eBill.Forms.Plugins;
using eBill.ViewModels.Document;
using eBill.ViewModels.Utilities;
using IS.AnimationUtilities;
using IS.Essentials;
using Newtonsoft.Json;
using SimpleInjector;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Host
    {
        /// <summary>
        /// Starts the app with its files in dataDir and the company lookups sent to server;
        /// configure, if given, sets more of the app's configuration (its ID) as a build would.
        /// </summary>
        public static Phone Start(string dataDir, Uri server, TextWriter output, Action<ApplicationConfig> configure = null)
        {
            Directory.CreateDirectory(dataDir);
            // The app's private folder (LocalApplicationData, where its database lives) is the data folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataDir);
            // Xamarin.Essentials' folders (the cache holds invoices and notices shown) are in the data folder.
            Xamarin.Essentials.Platform.Init(dataDir);
            DependencyService.RegisterSingleton<IAnimationHelper>(new AnimationHelper());
            return Phone.Start(phone =>
            {
                // Registrations are built when first asked for, not all at the first resolve: the
                // view models registered for navigation read a state that exists only once the store runs.
                var container = new Container { Options = { EnableAutoVerification = false } };
                container.RegisterInstance<ISecureStorage>(new FileSecureStorage(dataDir));
                container.RegisterInstance<IAppVersionInfo>(new AppVersionInfo(typeof(App).Assembly));
                container.RegisterSingleton<IDeviceInfo, PhoneDeviceInfo>();
                container.RegisterSingleton<INativeThemeChecker, NativeThemeChecker>();
                container.RegisterSingleton<IDocumentHandler, DocumentHandler>();
                container.RegisterInitializer<DocumentHandler>(handler => handler.Show = phone.Say);
                container.RegisterSingleton<IViewCapturer, ViewCapturer>();
                container.ExpressionBuilt += (sender, e) =>
                {
                    if (e.RegisteredServiceType == typeof(IApplicationConfig) && e.Expression is ConstantExpression { Value: ApplicationConfig config })
                    {
                        config.CompanyLookupAddress = OnServer(config.CompanyLookupAddress, server);
                        config.BrandingLookupAddress = OnServer(config.BrandingLookupAddress, server);
                        configure?.Invoke(config);
                    }
                };
                phone.Web.HeadersOf = view => (view as EnhancedWebView)?.CustomHeaders;
                phone.Web.Bridge = (view, json) => ((IJSWebView)view).OnJavascriptInvoked(JsonConvert.DeserializeObject<JavascriptCallbackArgs>(json));
                return new App(container);
            }, Path.Combine(dataDir, "files"), output);
        }

        /// <summary>The same path and query on the given server.</summary>
        static string OnServer(string address, Uri server) =>
            new UriBuilder(address) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri.ToString();
    }
}
