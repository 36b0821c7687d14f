/*
 * Opens the add-payment-method popup. The reducer sets NavMsgs to a list holding one PushPopupMsg
 * for AddPaymentMethodViewModel, replacing whatever navigation messages the state held.
 */
using RaltaTix.Functional;
using RaltaTix.Redux;
using System.Collections.Generic;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.Payments
{
    public static class ShowAddPaymentMethod
    {
        public class Msg : IMsg { }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(i => i.NavMsgs,
                                    List<INavMsg>(new PushPopupMsg(typeof(AddPaymentMethodViewModel), true)));
            }
        }
    }
}
