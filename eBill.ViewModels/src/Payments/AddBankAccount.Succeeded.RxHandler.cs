/*
 * Answers each successful bank account add with an EndAddPaymentMethod message, which the prepaid
 * management view model treats as a cue to reload prepaid payment methods.
 */
using System.Reactive.Linq;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using System;
using eBill.ViewModels.Utilities;
using static RaltaTix.Functional.Validation.Validation;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public static partial class Succeeded
        {
            public class RxHandler : IRxHandler<AppState>
            {
                private IDisplayMessages Alerter { get; }
                public RxHandler(IDisplayMessages alerter) => Alerter = alerter;

                /// <summary>
                /// Emits one message out for each message in, without reading the incoming
                /// message's content.
                /// </summary>
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(msg => 
                            (IMsg)new EndAddPaymentMethod.Msg());
            }
        }
    }
}
