/*
 * Sets PaymentMethodsState.AddingPaymentMethod to true when an add-bank-account message is
 * dispatched; the Succeeded and Failed handlers set it back to false.
 */
using RaltaTix.Functional.Validation;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using static RaltaTix.Functional.WithExtensions;
namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) => current.With(i => i.PaymentMethodsState.AddingPaymentMethod, true);
        }
    }
}
