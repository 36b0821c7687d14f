/*
 * Handling this empty message sets the navigation messages to one push of
 * AddIPAccessRestrictionViewModel onto the app root, which opens the screen for adding an IP
 * restriction.
 */
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Redux;
using RaltaTix.Functional;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.IPRestrictions
{

    public static class ShowAddIPRestriction
    {

        public class Msg : IMsg
        {

        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(p => p.NavMsgs,
                    List<INavMsg>(
                        new PushMsg(current.AppConfigurationState.AppRoot, typeof(AddIPAccessRestrictionViewModel)))
                );
            }
        }

    }

}
