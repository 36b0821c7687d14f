/*
 * Returns the details that open an auto-renew session. It carries the same session, payer and
 * terms fields as BeginAutoPayResponse, but it has no payment day and instead holds a list of
 * AutoRenewItem entries.
 */
using eBill.Models.Account;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class BeginAutoRenewResponse
{
    public Guid PaymentSessionID { get; set; }

    public DateTime PaymentDate { get; set; }

    /// <summary>
    /// Either credit card or bank account
    /// </summary>
    public string PaymentType { get; set; }

    public string AccountNumber { get; set; }

    public string PaymentCompany { get; set; }

    public string CustomerName { get; set; }

    public string WebUsername { get; set; }

    public string TermsAndConditionsHTMLText { get; set; }

    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<AutoRenewItem> AutoRenewItems { get; set; }
}
