/*
 * Holds the payment overview: alert messages, the amount due, the remaining, pending and past-due
 * amounts, the due date, the last payment date, the saved payment methods and two progress flags.
 * All values are fixed at construction.
 */
using eBill.Models;
using eBill.Models.Alerts;
using RaltaTix.Functional;
using System;

namespace eBill.ViewModels.ReduxStates
{
    public class PaymentState
    {
        public Lst<AlertMessage> Messages { get;  }
        public decimal AmountDue { get; }
        public decimal RemainingDue { get; }
        public decimal PendingPayments { get; }
        public decimal PastDue { get;  }
        /// <summary>
        /// This DateTime is not nullable, so a value is always present; the default is midnight
        /// thirty days after the initial state is first built.
        /// </summary>
        public DateTime PaymentDueDate { get; }
        /// <summary>
        /// Nullable, and null in the default state, as PaymentMethods also is.
        /// </summary>
        public DateTime? LastPaymentDate { get; }
        public PaymentMethods PaymentMethods { get; }
        public bool IsLoadingPaymentOverview { get; }
        public bool StartingPaymentSession { get; }

        /// <summary>
        /// The four decimal amounts come in the order due, remaining, pending, past due; because
        /// they share a type, swapped arguments still compile.
        /// </summary>
        public PaymentState(
        Lst<AlertMessage> messages,
        decimal amountDue,
        decimal remainingDue,
        decimal pendingPayments,
        decimal pastDue,
        DateTime paymentDueDate,
        DateTime? lastPaymentDate,
        PaymentMethods paymentMethods,
        bool isLoadingPaymentOverview,
        bool startingPaymentSession)
        {
            Messages = messages;
            AmountDue = amountDue;
            RemainingDue = remainingDue;
            PendingPayments = pendingPayments;
            PastDue = pastDue;
            PaymentDueDate = paymentDueDate;
            LastPaymentDate = lastPaymentDate;
            IsLoadingPaymentOverview = isLoadingPaymentOverview;
            PaymentMethods = paymentMethods;
            StartingPaymentSession = startingPaymentSession;
        }
    }

}
