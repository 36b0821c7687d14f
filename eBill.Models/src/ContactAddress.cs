/*
 * Holds a postal address that ToString renders as a single line.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ContactAddress
{
    public string AddressLine1 { get; set; }

    public string AddressLine2 { get; set; }

    public string City { get; set; }

    public string StateAbbreviation { get; set; }

    /// <summary>
    /// ToString puts a comma after each address line even when AddressLine2 is empty, which leaves
    /// two adjacent commas; PostalCode follows the state after a space.
    /// </summary>
    public string PostalCode { get; set; }

    // Xamarin.Forms' radio group (ChooseContactAddressPopup) tells values apart by their text.
    public override string ToString() => $"{AddressLine1}, {AddressLine2}, {City}, {StateAbbreviation} {PostalCode}";
}
