using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Settings;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Initialization
{
    /// <summary>
    /// The server no longer accepts this app version (HTTP 426): the update page replaces the app
    /// root, so the app cannot be used until it is updated or the user signs out.
    /// </summary>
    public static class ShowUpdateRequired
    {
        public class Msg : IMsg { }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) => current
                .With(i => i.NavMsgs, List<INavMsg>(new SetAppRootMsg(typeof(UpdateAppViewModel))))
                .With(i => i.AppConfigurationState.AppRoot, typeof(UpdateAppViewModel));
        }
    }
}
