/*
 * Applies a colour theme received in a message to the app. Handler listens for LocateCompany
 * SiteSettings messages and picks the Dark or Light entry of the message's themes according to the
 * device theme. It saves that theme's logo URL to secure storage, writes its colours into the
 * app-wide resource dictionary, and emits a ThemeChanged message. The nested ThemeChanged handler
 * then stores the chosen theme name in AppConfigurationState.CurrentTheme.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using IS.Essentials;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.LocateCompany;
using eBill.ViewModels.ReduxStates;
using Xamarin.Forms;
using static eBill.Models.StyleGuide;

namespace eBill.Forms.Helpers
{
    public static class SiteSettings
    {
        /// <summary>
        /// Rx handler built with secure storage that maps incoming messages to follow-up messages.
        /// It does not read the states stream.
        /// </summary>
        public class Handler : IRxHandler<AppState>
        {
            public Handler(ISecureStorage secureStorage)
            {
                this.SecureStorage = secureStorage;
            }

            /// <summary>
            /// Property/service for secure storage, data will be
            /// stored encrypted on the device
            /// </summary>
            public ISecureStorage SecureStorage { get; }
            /// <summary>
            /// Each message that completes yields one ThemeChanged message. If no matching theme is
            /// found, that message carries the device theme name computed below.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return msgs.OfType<global::eBill.ViewModels.LocateCompany.SiteSettings.Msg>().SelectMany(msg =>
                    Observable.FromAsync(async () =>
                    {
                        // The user's chosen theme wins, then the system theme. If both are
                        // Unspecified, Dark is assumed.
                        var currentTheme = Application.Current.UserAppTheme;
                        if (currentTheme == OSAppTheme.Unspecified)
                            currentTheme = Application.Current.RequestedTheme;
                        if (currentTheme == OSAppTheme.Unspecified)
                            currentTheme = OSAppTheme.Dark;
                        
                        var themeName = currentTheme == OSAppTheme.Dark ? "Dark" : "Light";

                        var tempThemeName = msg.Themes.Select(i => i.ThemeName);
                        
                        // When the device is Dark but no Dark theme was sent, control falls to the
                        // Light branch. A Light-only list is then applied even in dark mode, and
                        // the name becomes Light.
                        if (currentTheme == OSAppTheme.Dark && tempThemeName.Contains("Dark"))
                        {
                            // to save logo
                            var resultDark = msg.Themes.FirstOrDefault(i => i.ThemeName == "Dark");

                            if (resultDark != null)
                            {
                                // Dark and Light logos are kept under separate keys, so each
                                // branch overwrites only its own entry.
                                await this.SecureStorage.SaveValue("DarkLogoUrl", resultDark.CompanyLogoUrl);

                                UpdateColorResources(resultDark);

                                themeName = resultDark.ThemeName;
                            }
                        }
                        else if (tempThemeName.Contains("Light"))
                        {
                            var resultLight = msg.Themes.FirstOrDefault(i => i.ThemeName == "Light");
                            if (resultLight != null)
                            {
                                await this.SecureStorage.SaveValue("LightLogoUrl", resultLight.CompanyLogoUrl);

                                UpdateColorResources(resultLight);

                                themeName = resultLight.ThemeName;
                            }
                        }

                        return new ThemeChanged.Msg(themeName);
                    }));
            }

            /// <summary>
            /// Writes the theme's colours into Application.Current.Resources, replacing earlier
            /// values under the same keys for the whole app.
            /// </summary>
            private static void UpdateColorResources(Theme theme)
            {
                if (theme == null)
                {
                    return;
                }

                // Only these three values are parsed to Color because the derived entries below
                // need their components. The other values are stored as the theme's strings.
                var primaryColor = Color.FromHex(theme.PrimaryColor);
                var secondaryContrastColor = Color.FromHex(theme.SecondaryContrastColor);
                var backgroundContrastColor = Color.FromHex(theme.BackgroundContrastColor);

                // Typical Colours
                Application.Current.Resources["CompanyLogoUrl"] = theme.CompanyLogoUrl;
                Application.Current.Resources["BackgroundColor"] = theme.BackgroundColor;
                Application.Current.Resources["BackgroundContrastColor"] = theme.BackgroundContrastColor;
                // The same colour at 75% opacity: R, G and B are kept and alpha is set to 0.75.
                Application.Current.Resources["DisabledBackgroundContrastColor"] = new Color(backgroundContrastColor.R, backgroundContrastColor.G, backgroundContrastColor.B, 0.75);

                Application.Current.Resources["PrimaryColor"] = primaryColor;
                // A darker shade of the primary colour: its HSL luminosity is lowered by 0.12, so
                // 0.50 becomes 0.38.
                Application.Current.Resources["StatusBarColor"] = primaryColor.AddLuminosity(-0.12);
                // The primary colour at 25% opacity, used for selected highlights.
                Application.Current.Resources["SelectedHighlightColor"] = new Color(primaryColor.R, primaryColor.G, primaryColor.B, 0.25);

                Application.Current.Resources["DisabledSecondaryContrastColor"] = new Color(secondaryContrastColor.R, secondaryContrastColor.G, secondaryContrastColor.B, 0.75);
                Application.Current.Resources["PrimaryContrastColor"] = theme.PrimaryContrastColor;
                Application.Current.Resources["SecondaryColor"] = theme.SecondaryColor;
                Application.Current.Resources["SecondaryContrastColor"] = theme.SecondaryContrastColor;

                Application.Current.Resources["SuccessColor"] = theme.SuccessColor;
                Application.Current.Resources["SuccessContrastColor"] = theme.SuccessContrastColor;
                Application.Current.Resources["WarningColor"] = theme.WarningColor;
                Application.Current.Resources["WarningContrastColor"] = theme.WarningContrastColor;
                Application.Current.Resources["DangerColor"] = theme.DangerColor;
                Application.Current.Resources["DangerContrastColor"] = theme.DangerContrastColor;

                // The info colour and its contrast colour are taken from the theme only when both
                // are non-blank. Otherwise both get fixed defaults, so the pair never mixes
                // sources.
                if (string.IsNullOrWhiteSpace(theme.InfoColor) == false && string.IsNullOrWhiteSpace(theme.InfoContrastColor) == false)
                {
                    Application.Current.Resources["InfoColor"] = theme.InfoColor;
                    Application.Current.Resources["InfoContrastColor"] = theme.InfoContrastColor;
                }
                else
                {
                    Application.Current.Resources["InfoColor"] = "#096DD9";
                    Application.Current.Resources["InfoContrastColor"] = "#ffffff";
                }
            }

            /// <summary>
            /// Message and reducer that carry the chosen theme name into app state.
            /// </summary>
            public static class ThemeChanged
            {
                public class Msg : IMsg
                {
                    public Msg(string theme)
                    {
                        this.Theme = theme;
                    }

                    public string Theme { get; }
                }

                public class Handler : IMsgHandler<Msg, AppState>
                {
                    public AppState Handle(AppState current, Msg msg)
                    {
                        // Returns the state that current.With produces with
                        // AppConfigurationState.CurrentTheme set to the message's theme name.
                        return current.With(i => i.AppConfigurationState.CurrentTheme, msg.Theme);
                    }
                }
            }
        }
    }
}
