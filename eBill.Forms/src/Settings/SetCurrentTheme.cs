/*
 * Applies a chosen theme. For each settings SetCurrentTheme message, Handle pairs it with the
 * latest Themes from the company info state and sets the app's UserAppTheme from the theme name.
 * It then saves that name to secure storage under "ThemeOverride" and emits a SiteSettings message
 * carrying those themes. WithLatestFrom drops any message that arrives before the state stream has
 * produced a value.
 */
using RaltaTix.Functional;
using System;
using System.Reactive.Linq;
using static eBill.Models.StyleGuide;
using eBill.ViewModels.ReduxStates;
using IS.Essentials;
using static RaltaTix.Functional.F;
using Xamarin.Forms;
using eBill.Forms.Helpers;
using eBill.ViewModels.LocateCompany;
using RaltaTix.Redux;

namespace eBill.Forms.Settings
{
    public static class SetCurrentTheme
    {
        public class Handler : IRxHandler<AppState>
        {
            ISecureStorage SecureStorage { get; }
            public INativeThemeChecker ThemeChecker { get; }

            public Handler(
                ISecureStorage secureStorage,
                INativeThemeChecker themeChecker)
            {
                SecureStorage = secureStorage;
                ThemeChecker = themeChecker;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs.OfType<eBill.ViewModels.Settings.SetCurrentTheme.Msg>()
                    .WithLatestFrom(states.Select(i => i.CompanyInfoState.Themes), (msg, themes) => (msg, themes))
                    .Select(tuple =>
                   {
                       var (msg, themes) = tuple;
                       // Matching is by case-sensitive substring, and Light is checked first, so a
                       // name containing both words resolves to Light. For example, "Dark"
                       // resolves to Dark, while "System" falls through to the last branch.
                       if (msg.Theme.Contains("Light"))
                       {
                           Application.Current.UserAppTheme = OSAppTheme.Light;
                       }
                       else if (msg.Theme.Contains("Dark"))
                       {
                           Application.Current.UserAppTheme = OSAppTheme.Dark;
                       }
                       else
                       {
                           // Names that match neither word follow the OS theme where the platform
                           // supports app themes, and otherwise fall back to Dark.
                           if (ThemeChecker.NativelySupportsAppThemes)
                           {
                               Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                           }
                           else
                           {
                               Application.Current.UserAppTheme = OSAppTheme.Dark;
                           }
                       }
                       // The raw name is stored even when it matched neither word, so what is
                       // persisted is the message text, not the resolved OSAppTheme.
                       SecureStorage.SaveValue("ThemeOverride", msg.Theme);
                       // The emitted message re-enters the stream with the themes that were
                       // current when this message arrived.
                       return new eBill.ViewModels.LocateCompany.SiteSettings.Msg(themes);
                   });
        }
    }
}
