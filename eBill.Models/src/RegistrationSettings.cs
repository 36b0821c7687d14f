using eBill.Models.Account;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// How account registration may proceed: codes by mail or phone, a sample invoice to help find the
/// account, and the pool of security questions.
/// </summary>
[SuppressMessage("Design", "CA1062:Validate arguments of public methods")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class RegistrationSettings
{
    /// <summary>
    /// Indicates registration codes may be sent via mail for registration/account claiming.
    /// </summary>
    public bool InvoiceRegistrationAllowed { get; set; }

    /// <summary>
    /// Indicates registration codes may be sent via phone for registration/account claiming.
    /// </summary>
    public bool PhoneRegistrationAllowed { get; set; }

    /// <summary>
    /// A URL to display an invoice image for reference during account selection.
    /// </summary>
    [SuppressMessage("Design", "CA1056:URI properties should not be strings")]
    public string SampleInvoiceImageUrl { get; set; }

    /// <summary>
    /// The list of available questions that may be assigned at random to the user as part of account claiming/registration.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<SecurityQuestion> AvailableSecurityQuestions { get; set; }
}
