using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// An extra directory entry returned alongside the main search results, ordered by DisplayIndex.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class AlternateListing
{
    /// <summary>
    /// The identifier of the listing.
    /// </summary>
    public int ListingID { get; set; }

    /// <summary>
    /// The relative order this listing should be displayed in.
    /// </summary>
    public int DisplayIndex { get; set; }

    /// <summary>
    /// The name of the listing.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The city of the listing.
    /// </summary>
    public string City { get; set; }

    /// <summary>
    /// The state of the listing.
    /// </summary>
    public string State { get; set; }

    /// <summary>
    /// The type of listing, e.g. residential, business
    /// </summary>
    public ListingTypes ListingType { get; set; }
}
