/*
 * Clears PaymentMethodsState.AddingPaymentMethod when an add-bank-account failure message arrives,
 * so the flag that StartedHandler turned on does not stay set after an error.
 */
using RaltaTix.Redux;
using RaltaTix.Functional.Validation;
using Newtonsoft.Json;
using eBill.ViewModels.ReduxStates;
using static RaltaTix.Functional.WithExtensions;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public static partial class Failed
        {
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg) => current.With(i => i.PaymentMethodsState.AddingPaymentMethod, false);
            }
        }
    }
}
