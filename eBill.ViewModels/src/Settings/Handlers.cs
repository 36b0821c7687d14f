/*
 * Declares the payload-free CheckForUpdates message and the SetCurrentTheme message, with a
 * reducer that copies the theme name into AppConfigurationState.OverriddenTheme and returns the
 * updated state.
 */
using eBill.ViewModels.Initialization;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System.Reactive.Linq;

namespace eBill.ViewModels.Settings
{
    public static class CheckForUpdates
    {
        public class Msg : IMsg
        {
        }
    }

    public static class SetCurrentTheme
    {
        public class Msg : IMsg
        {
            public string Theme { get; }

            public Msg(string theme)
            {
                Theme = theme;
            }
        }

        /// <summary>
        /// Keeps the chosen name as the override the settings screen shows.
        /// </summary>
        public class Handler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// The name is not checked against the theme list, so any string, including "System",
            /// is stored unchanged.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) =>
                current.With(i => i.AppConfigurationState.OverriddenTheme, msg.Theme);
        }
    }
}
