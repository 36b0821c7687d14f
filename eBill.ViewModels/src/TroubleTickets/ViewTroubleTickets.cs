/*
 * Opening the trouble-ticket list is a pure state change: the reducer queues a push navigation
 * message rather than navigating itself.
 */
using IS.Redux.Navigation;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;
using Nav = IS.Redux.Navigation.Navigation;

namespace eBill.ViewModels.TroubleTickets
{
    public static class ViewTroubleTickets
    {
        public class Msg : IMsg { }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // NavMsgs is replaced by a one-item list, dropping anything already queued. The
                // push targets the configured app root and the list view model.
                return current.With(i => i.NavMsgs, i => List<Nav.INavMsg>(
                    new Nav.Msgs.PushMsg(i.AppConfigurationState.AppRoot, typeof(TroubleTicketListViewModel), true)
                ));
            }
        }
    }
}
