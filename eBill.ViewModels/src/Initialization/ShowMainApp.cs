using eBill.ViewModels.Dashboard;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Initialization
{
    /// <summary>
    /// After sign-in (or a saved login), the main flyout becomes the app root with the dashboard
    /// as the root page.
    /// </summary>
    public static class ShowMainApp
    {
        public class Msg : IMsg { }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) => current
                .With(i => i.NavMsgs, List<INavMsg>(new SetAppRootMsg(typeof(MainFlyoutViewModel))))
                .With(i => i.AppConfigurationState.AppRoot, typeof(DashboardViewModel));
        }
    }
}
