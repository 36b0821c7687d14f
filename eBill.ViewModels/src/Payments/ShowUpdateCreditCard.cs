/*
 * Opens the credit-card update screen for one card. The reducer stores the card ID in
 * PaymentMethodsState.PaymentMethodID and, in the same returned state, sets NavMsgs to a single
 * PushMsg for UpdateCreditCardViewModel under the current AppRoot. The ID is therefore present in
 * the same state that carries the push.
 */
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System.Collections.Generic;
using eBill.ViewModels.ReduxStates;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.Payments
{
    public static class ShowUpdateCreditCard
    {
        public class Msg : IMsg
        {
            public string CardID { get; }

            public Msg(string cardID)
            {
                CardID = cardID;
            }
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(i => i.PaymentMethodsState.PaymentMethodID, msg.CardID)
                              .With(i => i.NavMsgs,
                                    List<INavMsg>(new PushMsg(current.AppConfigurationState.AppRoot, typeof(UpdateCreditCardViewModel), true)));
            }
        }
    }
}
