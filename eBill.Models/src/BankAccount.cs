using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace eBill.Models;

/// <summary>
/// A stored bank account as shown to the customer; only the last four digits of the account number
/// travel in this model.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class BankAccount
{
    /// <summary>
    /// The encrypted id of the bank account.
    /// </summary>
    public string BankAccountID { get; set; }

    /// <summary>
    /// The type of bank account.
    /// </summary>
    public BankAccountType AccountType { get; set; }

    /// <summary>
    /// The routing number/ABA number for the bank.
    /// </summary>
    public string BankRoutingNumber { get; set; }

    /// <summary>
    /// The last 4 digits of the bank account number.
    /// </summary>
    public string LastFourBankAccountNumber { get; set; }

    /// <summary>
    /// The name on the bank account.
    /// </summary>
    public string NameOnBankAccount { get; set; }

    /// <summary>
    /// The name of the bank.
    /// </summary>
    public string BankName { get; set; }

    /// <summary>
    /// Indicates whether the bank account is associated with AutoPay.
    /// </summary>
    public bool EnrolledInAutoPay { get; set; }
}
