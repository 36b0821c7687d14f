/*
 * Turns each add-bank-account failure message into a RequestErrored message that carries its
 * exception, a failed-to-add text and a title.
 */
using System;
using System.Reactive.Linq;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public static partial class Failed
        {
            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Each inner observable emits one message at once and completes, so Switch
                /// forwards every failure and drops none.
                /// </summary>
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(msg => Observable.Return(new RequestErrored.Msg(msg.Exception, "Failed to add account.", "Request Failed")))
                        .Switch();
            }
        }
    }
}
