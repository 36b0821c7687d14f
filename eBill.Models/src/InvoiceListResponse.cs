/*
 * Wraps the list of Invoice entries, in the order the sender gives them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class InvoiceListResponse
{
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<Invoice> Invoices { get; set; }
}
