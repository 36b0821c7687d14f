using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A postal address for a contact; line 2 may be empty.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ContactAddress
{
    public string AddressLine1 { get; set; }

    public string AddressLine2 { get; set; }

    public string City { get; set; }

    public string StateAbbreviation { get; set; }

    public string PostalCode { get; set; }
}
