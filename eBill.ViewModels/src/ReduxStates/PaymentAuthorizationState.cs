/*
 * Carries the data used while authorizing a payment: a session id, payer and institution names,
 * terms text, autopay day, payment date, auto-renew items, four money amounts, bank and card
 * details, and a submitting flag. Every property is get-only and filled from the nineteen
 * constructor arguments.
 */
using eBill.Models.Account;
using RaltaTix.Functional;
using System;

namespace eBill.ViewModels.ReduxStates
{
    public class PaymentAuthorizationState
    {
        public Guid PaymentSessionID { get; }
        public string PaymentType { get; }
        public string AccountNumber { get; }
        public string PaymentCompany { get; }
        public string FinancialInstitution { get; }
        public string CustomerName { get; }
        public string WebUsername { get; }
        public string TermsAndConditions { get; }
        public int AutopayDay { get; }
        /// <summary>
        /// Nullable, as is CardExpirationDate; both start null in the default state, so readers
        /// must check for a value before using them.
        /// </summary>
        public DateTime? PaymentDate { get; }
        public Lst<AutoRenewItem> AutoRenewItems { get; }
        /// <summary>
        /// The four decimal amounts sit together in the constructor in the order payment, pending,
        /// new balance, prior balance; because they share a type, a swapped pair compiles without
        /// error.
        /// </summary>
        public decimal PaymentAmount { get; }
        public decimal PendingPayments { get; }
        public decimal NewBalance { get; }
        public decimal PriorBalance { get; }
        public string BankRoutingNumber { get; }
        public DateTime? CardExpirationDate { get; }
        public string CardZipCode { get; }
        public bool SubmittingPayment { get; }


        /// <summary>
        /// The default built by InitialStateProducer passes Guid.Empty, null for every string, 0
        /// for autopayDay and zero for all four amounts.
        /// </summary>
        public PaymentAuthorizationState(
            Guid paymentSessionID,
            string paymentType,
            string accountNumber,
            string paymentCompany,
            string financialInstitution,
            string customerName,
            string webUsername,
            string termsAndConditions,
            int autopayDay,
            DateTime? paymentDate,
            Lst<AutoRenewItem> autoRenewItems,
            decimal paymentAmount,
            decimal pendingPayments,
            decimal newBalance,
            decimal priorBalance,
            string bankRoutingNumber,
            DateTime? cardExpirationDate,
            string cardZipCode,
            bool submittingPayment
            )
        {
            PaymentSessionID = paymentSessionID;
            PaymentType = paymentType;
            AccountNumber = accountNumber;
            PaymentCompany = paymentCompany;
            FinancialInstitution = financialInstitution;
            CustomerName = customerName;
            WebUsername = webUsername;
            TermsAndConditions = termsAndConditions;
            AutopayDay = autopayDay;
            PaymentDate = paymentDate;
            AutoRenewItems = autoRenewItems;
            PaymentAmount = paymentAmount;
            PendingPayments = pendingPayments;
            NewBalance = newBalance;
            PriorBalance = priorBalance;
            BankRoutingNumber = bankRoutingNumber;
            CardExpirationDate = cardExpirationDate;
            CardZipCode = cardZipCode;
            SubmittingPayment = submittingPayment;
        }
    }
}
