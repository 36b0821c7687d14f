using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace eBill.Models;

/// <summary>
/// The methods a customer may pay with, plus their saved cards and bank accounts. Both lists start
/// empty rather than null.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class PaymentMethods
{
    /// <summary>
    /// Indicates that payments may be made for this account using a credit card.
    /// </summary>
    public bool AllowCreditCards { get; set; }

    /// <summary>
    /// Indicates that payments may be made for this account using a bank account.
    /// </summary>
    public bool AllowBankAccounts { get; set; }

    /// <summary>
    /// A Boolean value indicating that the customer should be able to stop AutoPay. Enterprises may want to allow customers
    /// to create an AutoPay account, but they cannot stop it from their eBill account. In this case, the value should be false.
    /// The default for this value is true.
    /// </summary>
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
    public bool AllowAutopayCancellation { get; set; }

    /// <summary>
    /// Indicates whether the customer is allowed to update their credit card name.
    /// </summary>
    public bool AllowCreditCardUpdates { get; set; }

    /// <summary>
    /// The credit cards available for payment.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<CreditCard> CreditCards { get; set; } = new List<CreditCard>();

    /// <summary>
    /// The bank accounts available for payment.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<BankAccount> BankAccounts { get; set; } = new List<BankAccount>();
}
