using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// One deposit collected on the account.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class DepositDetail
{
    /// <summary>
    /// A description of the deposit.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// The amount applied to the deposit.
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// The date that the deposit was collected.
    /// </summary>
    public DateTime DepositDate { get; set; }
}
