using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A nested row under a directory listing. DisplayIndentLevel 0 means one indent from the margin, 1
/// means two, and so on.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class SubListing
{
    /// <summary>
    /// Indicator of order child elements should be displayed alphanumerically for some listing type.
    /// </summary>
    public int DisplayIndex { get; set; }

    /// <summary>
    /// 0 - 1 indent from margin. 1 - 2 indents from margin. etc.
    /// </summary>
    public int DisplayIndentLevel { get; set; }

    /// <summary>
    /// Indicates that no more detail will be displayed under this listing and it should be rendered with emphasized text.
    /// </summary>
    public bool IsHeader { get; set; }

    /// <summary>
    /// The name of the customer to display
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
}
