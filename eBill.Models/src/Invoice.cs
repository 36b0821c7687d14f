/*
 * Identifies one invoice by ID, with the billing month and year as strings and whether an online
 * copy exists.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class Invoice
{
    public int InvoiceID { get; set; }

    public string BillingMonth { get; set; }

    public string BillingYear { get; set; }

    public bool IsOnlineVersionAvailable { get; set; }
}
