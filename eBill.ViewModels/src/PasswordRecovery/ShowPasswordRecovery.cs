/*
 * Opens password recovery by replacing the pending navigation messages in app state with one popup
 * push for PasswordRecoveryViewModel.
 */
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.PasswordRecovery
{
    public static class ShowPasswordRecovery
    {
        public class Msg : IMsg
        {
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // The list is replaced, not appended to, so any navigation messages already in
                // state are dropped.
                return current.With(i => i.NavMsgs, List<INavMsg>(new PushPopupMsg(typeof(PasswordRecoveryViewModel), true)));
            }
        }
    }

}
