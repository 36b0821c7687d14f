/*
 * Holds the saved payment methods, the id of one selected method, a load state, progress flags for
 * adding, removing and updating, and switches for which kinds of methods and changes are allowed.
 * All properties are get-only and set once by the constructor.
 */
using eBill.Models;
using eBill.ViewModels.Base;

namespace eBill.ViewModels.ReduxStates
{
    public class PaymentMethodsState
    {
        public bool AddingPaymentMethod { get; }
        /// <summary>
        /// This is a LoadState, not a bool, so it can report more than two states; the default
        /// state starts it at Loading.
        /// </summary>
        public LoadState LoadingPaymentMethods{ get; }
        public PaymentMethods PaymentMethods { get; }
        public string PaymentMethodID { get; }

        public bool RemovingPaymentMethod { get; }
        public bool UpdatingPaymentMethod { get; }
        public bool AllowsCreditCards { get; }
        public bool AllowsBankAccounts { get; }
        /// <summary>
        /// Independent of AllowsBankAccounts: the default state sets this flag true while
        /// AllowsBankAccounts is false, so each must be checked separately.
        /// </summary>
        public bool AllowsNewBankAccounts { get; }
        public bool AllowDeletingAutopayMethod { get; }
        public bool AllowCreditCardUpdates { get; }

        /// <summary>
        /// Eleven positional arguments, nine of them bools, so the order matters; paymentMethodId
        /// fills the property PaymentMethodID.
        /// </summary>
        public PaymentMethodsState(bool addingPaymentMethod,
            LoadState loadingPaymentMethods,
            PaymentMethods paymentMethods,
            string paymentMethodId,
            bool removingPaymentMethod,
            bool updatingPaymentMethod,
            bool allowsCreditCards,
            bool allowsBankAccounts,
            bool allowsNewBankAccounts,
            bool allowDeletingAutopayMethod,
            bool allowCreditCardUpdates)
        {
            AddingPaymentMethod = addingPaymentMethod;
            LoadingPaymentMethods = loadingPaymentMethods;
            PaymentMethods = paymentMethods;
            PaymentMethodID = paymentMethodId;
            RemovingPaymentMethod = removingPaymentMethod;
            UpdatingPaymentMethod = updatingPaymentMethod;
            AllowsCreditCards = allowsCreditCards;
            AllowsBankAccounts = allowsBankAccounts;
            AllowsNewBankAccounts = allowsNewBankAccounts;
            AllowDeletingAutopayMethod = allowDeletingAutopayMethod;
            AllowCreditCardUpdates = allowCreditCardUpdates;
        }
    }
}
