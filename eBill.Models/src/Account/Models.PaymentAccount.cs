/*
 * Carries an account's payment state: the amounts due and pending, the due and last payment dates,
 * the auto-pay setup, and flags for which payment methods are allowed. It also defines bank
 * account types whose values are character codes.
 */
using Newtonsoft.Json;
using System;

namespace eBill.Models.Account
{
    public class PaymentAccount
    {
        public class AutoPayInfo
        {
            public int PaymentDay { get; set; }
            public DateTime NextAutoPayDate { get; set; }
            public CreditCard CreditCard { get; set; }
            public BankAccount BankAccount { get; set; }
        }

        public bool HasSales { get; set; }
        public bool HasDeposits { get; set; }
        public AutoPayInfo AutoPay { get; set; }
        public decimal AmountDue { get; set; }
        public decimal PendingPayments { get; set; }
        public decimal RemainingDue { get; set; }
        public DateTime PaymentDueDate { get; set; }
        /// <summary>
        /// Nullable because an account may have no payment yet, while PaymentDueDate is always a
        /// value.
        /// </summary>
        public DateTime? LastPaymentDate { get; set; }
        public bool OneTimeCreditCardPaymentAllowed { get; set; }
        public bool OneTimeBankAccountPaymentAllowed { get; set; }
        public bool RecurringCreditCardPaymentAllowed { get; set; }
        public bool RecurringBankAccountPaymentAllowed { get; set; }
        public bool AllowNewACH { get; set; }
    }
}

namespace eBill.Models
{
    public enum BankAccountType
    {
        /// <summary>
        /// Each value is the character converted to int, so Checking is 67 and Savings is 83;
        /// casting back to char gives 'C' or 'S'.
        /// </summary>
        Checking = 'C',
        Savings = 'S'
    }
}
