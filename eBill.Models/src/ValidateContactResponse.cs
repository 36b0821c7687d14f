using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Result of checking a contact address; when AreSame is false, offer Corrected to the customer.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ValidateContactResponse
{
    /// <summary>
    /// Indicates whether the corrected address provided matches the address that was validated.
    /// </summary>
    public bool AreSame { get; set; }

    /// <summary>
    /// The corrected address returned by the post office (or other validation service)
    /// </summary>
    public ContactAddress Corrected { get; set; }
}
