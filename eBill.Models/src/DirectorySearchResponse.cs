using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Directory search results.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class DirectorySearchResponse
{
    /// <summary>
    /// The main matches for the search.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<DirectoryListing> DirectoryListings { get; set; }

    /// <summary>
    /// Other entries shown with the matches.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<AlternateListing> AlternateListings { get; set; }

    /// <summary>
    /// For any searches without a Listing Type, returns the total number of valid directory results. 0 if listing type was specified.
    /// </summary>
    public int TotalDirectoryListingCount { get; set; }
}
