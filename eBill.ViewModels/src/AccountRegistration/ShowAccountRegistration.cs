/*
 * Opens the account registration screen by putting a single push of RegisterAccountViewModel onto
 * the app root into the NavMsgs state.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.AccountRegistration
{
    public static class ShowAccountRegistration
    {
        public class Msg : IMsg
        { }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// NavMsgs is replaced with a one-item list, so any earlier entries in the current
            /// state are not kept.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) => current
                .With(i => i.NavMsgs, List
                    (new PushMsg(current.AppConfigurationState.AppRoot, typeof(RegisterAccountViewModel), true) as INavMsg));
        }
    }
}
