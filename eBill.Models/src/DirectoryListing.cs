using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// One result in a directory search. When IsHeader is true, no detail follows it. SubListings hold
/// nested rows ordered and indented by their own fields.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class DirectoryListing
{
    /// <summary>
    /// Indicates that no more detail will be displayed under this listing (collapsable header).
    /// </summary>
    public bool IsHeader { get; set; }

    /// <summary>
    /// The name of the customer.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The customer address, if displayed.
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// The customer phone number, if displayed.
    /// </summary>
    public string Phone { get; set; }

    /// <summary>
    /// The type of listing, e.g. residential, business
    /// </summary>
    public ListingTypes ListingType { get; set; }

    /// <summary>
    /// Details further listed under this result, e.g. account and status for business services.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<SubListing> SubListings { get; set; }
}
