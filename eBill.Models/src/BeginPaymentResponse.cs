using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Session data returned when a one-off payment starts, with the balances and fee the customer
/// confirms before paying.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class BeginPaymentResponse
{
    /// <summary>
    /// The encrypted identifier for this session; this same identifier should be provided in the S_PAYMENT_SESSIONID node of the ProcessPayment request.  
    /// </summary>
    public Guid PaymentSessionID { get; set; }

    /// <summary>
    /// The date that this session was established
    /// </summary>
    public DateTime PaymentDate { get; set; }

    /// <summary>
    /// Current total balance due (without pending payments) from the account.
    /// </summary>
    public decimal BalanceBeforePayment { get; set; }

    /// <summary>
    /// The customer requested payment amount.
    /// </summary>
    public decimal PaymentAmount { get; set; }

    /// <summary>
    /// The fee charged to process the customer's credit card
    /// </summary>
    public decimal TransactionFee { get; set; }

    /// <summary>
    /// The amount of payment plus the transaction fee
    /// </summary>
    public decimal TransactionTotal => PaymentAmount + TransactionFee;

    /// <summary>
    /// Expected total balance due after successful payment is received.
    /// </summary>
    public decimal BalanceAfterPayment { get; set; }

    /// <summary>
    /// Total balance due (based on previously requested pending payments)
    /// </summary>
    public decimal PendingPayments { get; set; }

    /// <summary>
    /// ACH or CC.
    /// </summary>
    public string PaymentType { get; set; }

    /// <summary>
    /// e.g. the account number verified in the step before this.
    /// </summary>
    public string AccountNumber { get; set; }

    /// <summary>
    /// The provider name that should be shown to the user given this session
    /// </summary>
    public string PaymentCompany { get; set; }

    /// <summary>
    /// A string representation of the customer's name that should be shown in a user interface.
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// A string representation of the customer's web identifier that should be shown in a user interface.
    /// </summary>
    public string WebUsername { get; set; }

    /// <summary>
    /// Text containing HTML formatting tags for display of additional agreement/terms and conditions required for completing the payment.
    /// </summary>
    public string TermsAndConditionsHTMLText { get; set; }
}
