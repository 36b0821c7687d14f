/*
 * Navigates to the payment-method management screen. The reducer sets NavMsgs to a single PushMsg
 * for ManagePaymentMethodsViewModel under the current AppRoot, replacing any navigation messages
 * already in the state.
 */
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System.Collections.Generic;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.Payments
{
    public static class ShowPayMethodManagement
    {
        public class Msg : IMsg { }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(i => i.NavMsgs,
                                    List<INavMsg>(new PushMsg(current.AppConfigurationState.AppRoot, typeof(ManagePaymentMethodsViewModel), true)));
            }
        }
    }
}
