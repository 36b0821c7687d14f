/*
 * Returns the details that open an AutoPay enrollment session: the session ID and date, the
 * payment type, the account, the company and customer names, the chosen monthly payment day and
 * the terms as HTML.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class BeginAutoPayResponse
{
    public Guid PaymentSessionID { get; set; }

    public DateTime PaymentDate { get; set; }

    /// <summary>
    /// Either credit card or bank account
    /// </summary>
    public string PaymentType { get; set; }

    public string AccountNumber { get; set; }

    public int AutomaticPaymentDay { get; set; }

    public string PaymentCompany { get; set; }

    public string CustomerName { get; set; }

    public string WebUsername { get; set; }

    public string TermsAndConditionsHTMLText { get; set; }
}
