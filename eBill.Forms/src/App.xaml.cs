/*
 * Sets up the app's dependency container and Redux-style store, and turns lifecycle events, system
 * theme changes and failed HTTP calls into messages dispatched to one shared static Store. The
 * constructor runs in a fixed order: container configuration, global Flurl setup, then resolving
 * and starting the store, dispatching the default themes and finally the initial-state load.
 * OnStart starts App Center, subscribes to theme changes and, on an iOS first launch, clears
 * values left in secure storage. Alert helpers show dialogs on whatever page is currently
 * MainPage.
 */
using eBill.Forms.Helpers;
using eBill.Forms.Utilities;
using eBill.ViewModels.Base;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.LocateCompany;
using eBill.ViewModels.Logging;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Security;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using IS.Redux.Forms;
using IS.Redux.Forms.Navigation;
using SimpleInjector;
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using RaltaTix.Redux;
using Reactive.Bindings;
using Syncfusion.Licensing;
using Lottie.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Reactive.Concurrency;
using IS.Essentials;
using static eBill.Models.StyleGuide;
using static RaltaTix.Functional.Prelude;
using SimpleInjectorContainer = SimpleInjector.Container;
using SiteSettings = eBill.ViewModels.LocateCompany.SiteSettings;

[assembly: ExportFont("IcoFontSolid.ttf", Alias = "IcoFontSolid")]
[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace eBill.Forms
{
    public partial class App : Application
    {
        /// <summary>
        /// Static so the static handlers (ThemeChanged, the Flurl error callback,
        /// SetDefaultThemeColors) can dispatch; it stays null until the constructor assigns it, so
        /// none of them may run before that point.
        /// </summary>
        public static IStore<AppState> Store { get; private set; }
        public Container Container { get; }

        public App(SimpleInjectorContainer container)
        {
            // register Syncfusion license
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // init resizable for android
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Application.SetWindowSoftInputModeAdjust(this, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            // MainPage has a value from the first step on; Alert and AlertWithResponse call
            // DisplayAlert through it.
            MainPage = new ContentPage();

            InitializeComponent();

            // The licences page reads the library list and licence texts of this assembly.
            IS.Licensing.Licensing.Init(GetType().GetTypeInfo().Assembly);

            // init container
            Container = container
                .WithSerilog()
                .WithFormsDependencies()
                .WithMediator()
                .WithTryRx()
                .WithReactiveConnectivity()
                .WithRedux<AppState>(
                    GetType().GetTypeInfo().Assembly,
                    typeof(LoginViewModel).GetTypeInfo().Assembly,
                    null,
                    ResolveCustomViewModelToPageMappings(),
                    null,
                    new[] { "{0}Page", "{0}Popup" });

            // configure http
            ConfigureFlurl();

            // init state
            Store = Container.GetInstance<IStore<AppState>>();
            // Started before any Dispatch in this constructor, including the theme and
            // initial-state messages below.
            Store.Start();

            // Default themes go out before LoadInitialState is dispatched.
            SetDefaultThemeColors();

            //Sets the app name globally accessible anywhere in xaml
            var configuration = container.GetInstance<IApplicationConfig>();
            Resources["AppName"] = configuration.AppName;

            // begin process to load initial state
            Store.Dispatch(new LoadInitialState.Msg());
        }
        protected override void OnStart()
        {
            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET",
                   typeof(Analytics), typeof(Crashes));
            // The handler is static and relies on Store, which the constructor has already set by
            // the time OnStart runs.
            RequestedThemeChanged += ThemeChanged;

            var secureStorage = Container.GetInstance<ISecureStorage>();

            if (Device.RuntimePlatform == Device.iOS && VersionTracking.IsFirstLaunchEver)
            {
                //iOS persists keychain items even after uninstall
                //this would cause tokens stored from previous install to show up.
                //clearing them helps to make sure this doesn't happen.
                
                secureStorage.ClearValue("LoginToken");
                // Cleared together with the token so a fresh install keeps no API address, name or
                // logo URLs from an earlier one.
                secureStorage.ClearValue("ApiUrl");
                secureStorage.ClearValue("Name");
                secureStorage.ClearValue("LightLogoUrl");
                secureStorage.ClearValue("DarkLogoUrl");
            }
        }

        private static void ThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            // Wraps the store's state stream in a read-only reactive property and reads its Value
            // straight away to get the company themes list.
            var themes = Store.State
              .Select(i => i.CompanyInfoState.Themes)
              .ToReadOnlyReactivePropertySlim();

            // A non-empty company theme list is dispatched again as site settings; an empty one
            // falls back to the built-in Light and Dark themes.
            if (themes.Value.Any())
                Store.Dispatch(new SiteSettings.Msg(themes.Value));
            else
                SetDefaultThemeColors();
        }

        protected override void OnSleep()
        {
            // Suspension and resumption are only reported to the store as messages; any handling
            // is left to its reducers or effects.
            Store.Dispatch(new AppSuspended.Msg());
        }

        protected override void OnResume()
        {
            Store.Dispatch(new AppResumed.Msg());
        }

        public Task Alert(string message, string title = "Error")
        {
            return MainPage.DisplayAlert(title, message, "OK");
        }

        /// <summary>
        /// The positive button is DisplayAlert's accept button, so tapping it yields true and
        /// tapping the negative button yields false; the awaited bool is never null despite the
        /// nullable return type.
        /// </summary>
        public async Task<bool?> AlertWithResponse(string message, string title = "Error",
            string negativeButton = "Cancel", string positiveButton = "OK")
        {
            return await MainPage.DisplayAlert(title, message, positiveButton, negativeButton);
        }

        private static void ConfigureFlurl()
        {
            JsonHelper.ConfigureDefaultJsonSerializer();
            // These settings are global, so every Flurl call in the app uses the custom client
            // factories and this error callback.
            FlurlHttp.Configure(i =>
            {
                i.HttpClientFactory = new CustomHttpClientFactory(new SerilogAdapter<CustomHttpClientFactory>());
                i.FlurlClientFactory = new CustomFlurlClientFactory();
                i.OnErrorAsync = async call =>
                {
                    // A failed call with no HTTP status, i.e. no response, is ignored here and
                    // left to the caller.
                    if (!call.HttpStatus.HasValue) return;

                    // A 426 shows the update prompt for every endpoint, security endpoints
                    // included.
                    if (call.HttpStatus == HttpStatusCode.UpgradeRequired)
                        Store.Dispatch(new ShowUpdateRequired.Msg());

                    // Any URL whose path and query contain "v2/security" skips conflict and
                    // re-login handling. For example, a 401 from a URL containing "v2/security"
                    // pushes nothing, while a 401 from any other endpoint pushes
                    // ReauthenticationViewModel.
                    if (!call.Request.RequestUri.PathAndQuery.Contains("v2/security"))
                    {
                        // For a 409 the response body is read as a string and carried in the
                        // HandleConflicts message.
                        if (call.HttpStatus == HttpStatusCode.Conflict)
                            Store.Dispatch(new HandleConflicts.Msg(await call.Response.Content.ReadAsStringAsync()));

                        if (call.HttpStatus == HttpStatusCode.Unauthorized)
                            Store.Dispatch(NavigationMsgs.GetPush<ReauthenticationViewModel>());
                    }
                };
            });
        }

        /// <summary>
        /// Dispatches two themes, named "Light" and "Dark", through the same SiteSettings message
        /// that ThemeChanged uses for company themes.
        /// </summary>
        private static void SetDefaultThemeColors()
        {
            Store.Dispatch(new SiteSettings.Msg(
                List(
                    new Theme
                    {
                        ThemeName = "Light",
                        BackgroundColor = "#f6f6f6",
                        BackgroundContrastColor = "#333333",
                        PrimaryColor = "#054276",
                        PrimaryContrastColor = "#ffffff",
                        SecondaryColor = "#D4380D",
                        SecondaryContrastColor = "#ffffff",
                        SuccessColor = "#389E0D",
                        SuccessContrastColor = "#ffffff",
                        InfoColor = "#096DD9",
                        InfoContrastColor = "#ffffff",
                        WarningColor = "#D4B106",
                        WarningContrastColor = "#ffffff",
                        DangerColor = "#CF1322",
                        DangerContrastColor = "#ffffff"
                    },
                    new Theme
                    {
                        ThemeName = "Dark",
                        BackgroundColor = "#1E1E1E",
                        BackgroundContrastColor = "#D9D9D9",
                        PrimaryColor = "#337AB7",
                        PrimaryContrastColor = "#ffffff",
                        SecondaryColor = "#FA541C",
                        SecondaryContrastColor = "#ffffff",
                        SuccessColor = "#389E0D",
                        SuccessContrastColor = "#ffffff",
                        InfoColor = "#096DD9",
                        InfoContrastColor = "#ffffff",
                        WarningColor = "#D4B106",
                        WarningContrastColor = "#ffffff",
                        DangerColor = "#CF1322",
                        DangerContrastColor = "#ffffff"
                    }
                )));
        }

        /// <summary>
        /// Returns null for every view-model type; the constructor passes it to WithRedux together
        /// with the "{0}Page" and "{0}Popup" name patterns.
        /// </summary>
        private static GetPageType ResolveCustomViewModelToPageMappings() =>
            vmType => null;
    }
}
