using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Payment history for the account.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class GetPaymentHistoryResponse
{
    /// <summary>
    /// The past payments made successfully to the provider on the account.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<PastPayment> PastPayments { get; set; }
}
