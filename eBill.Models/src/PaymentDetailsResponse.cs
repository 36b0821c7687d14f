using eBill.Models.Alerts;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Balances, due date, card fee terms and payment methods for making a payment.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1062:Validate arguments of public methods")]
[SuppressMessage("Design", "CA1036:Override methods on comparable types")]
public class PaymentDetailsResponse
{
    /// <summary>
    /// User-consumable details about the result of the request
    /// </summary>
    public List<AlertMessage> Messages { get; set; }

    /// <summary>
    /// Current total balance due (without pending payments) from the account.
    /// </summary>
    public decimal BalanceDue { get; set; }

    /// <summary>
    /// Total balance due (based on previously requested pending payments)
    /// </summary>
    public decimal PendingAmount { get; set; }

    /// <summary>
    /// Remaining balance due some account after pending payments are cleared.
    /// </summary>
    public decimal RemainingBalance { get; set; }

    /// <summary>
    /// The date that the invoice for this account states it is due.
    /// </summary>
    public DateTime PaymentDueDate { get; set; }

    /// <summary>
    /// The fees for all transactions with a credit card.
    /// </summary>
    public TransactionFee CreditCardTransactionFee { get; set; }

    /// <summary>
    /// The past due notice details, if available.
    /// </summary>
    public PastDueNotice PastDue { get; set; }

    /// <summary>
    /// The payment methods that the customer may enroll in AutoPay with
    /// </summary>
    public PaymentMethods AvailablePaymentMethods { get; set; }

    /// <summary>
    /// The card fee is FixedAmount plus VariablePercent of the payment, both before tax. For
    /// example, 1.00 fixed and 2.5 percent on 100.00 gives 3.50 before tax.
    /// </summary>
    public class TransactionFee
    {
        /// <summary>
        /// The fixed portion of the fee per transaction, before tax.
        /// </summary>
        public decimal FixedAmount { get; set; }

        /// <summary>
        /// The variable fee per transaction, based on the payment amount of the transaction, before tax.
        /// </summary>
        public decimal VariablePercent { get; set; }
    }

    /// <summary>
    /// Past-due portion of the balance. DueDate is null when no date is known.
    /// </summary>
    public class PastDueNotice
    {
        /// <summary>
        /// The amount of past due; should not include anything outside of the due date of the account's current billing period
        /// </summary>
        public decimal PastDueAmount { get; set; }

        /// <summary>
        /// The due date of the past due (as of the billing system statement, non-inclusive date range)
        /// </summary>
        public DateTime? DueDate { get; set; }
    }
}
