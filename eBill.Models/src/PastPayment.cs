using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A payment made on the account. A payment with no post date is still pending.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("Design", "CA1715:Identifiers should have correct prefix")]
public class PastPayment
{
    /// <summary>
    /// The amount applied to the account as payment.
    /// </summary>
    public decimal PaymentAmount { get; set; }

    /// <summary>
    /// The date that the customer made the payment
    /// </summary>
    public DateTime PaymentTransactionDate { get; set; }

    /// <summary>
    /// The date that the customer's payment was applied to their account (e.g. Posted Date).
    /// Value of null indicates payment is still pending.
    /// </summary>
    public DateTime? PostDateUtc { get; set; }

    /// <summary>
    /// A display-friendly string indicating the payment method.
    /// NOT supposed to include credit card number or bank account number.
    /// e.g. Credit Card, Mastercard Ending 1234, Bank Account, Bank Account Ending 1234
    /// </summary>
    public string PaymentMethod { get; set; }

    /// <summary>
    /// Indicates that payment was made via electronic means (CC or E-Check).
    /// </summary>
    public bool IsOnlinePayment { get; set; }

    /// <summary>
    /// True exactly when PostDateUtc is null.
    /// </summary>
    public bool PaymentPending => !PostDateUtc.HasValue;
}
