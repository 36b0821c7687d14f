/*
 * Clears PaymentMethodsState.AddingPaymentMethod once the bank account has been added, ending the
 * in-progress state that StartedHandler turned on when the request was dispatched.
 */
using System.Reactive;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using static RaltaTix.Functional.WithExtensions;
namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public static partial class Succeeded
        {
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg) => current.With(i => i.PaymentMethodsState.AddingPaymentMethod, false);
            }
        }
    }
}
