/*
 * Wraps the list of DepositDetail entries, each holding a description, an amount and a collection
 * date.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class GetDepositDetailsResponse
{
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<DepositDetail> Deposits { get; set; }
}
