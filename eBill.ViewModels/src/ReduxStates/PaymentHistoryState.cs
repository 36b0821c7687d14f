/*
 * Pairs the list of past payments with a flag showing whether history is loading; the flag comes
 * first in the constructor.
 */
using eBill.Models;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class PaymentHistoryState
    {
        public bool IsLoadingPaymentHistory { get;  }
        public Lst<PastPayment> PastPayments { get; }

        public PaymentHistoryState(bool isLoadingPaymentHistory, Lst<PastPayment> pastPayments)
        {
            IsLoadingPaymentHistory = isLoadingPaymentHistory;
            PastPayments = pastPayments;
        }
    }
}
