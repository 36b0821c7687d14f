using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A conflict reported back to the client with a reason code and a message fit to show.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ConflictMessage
{
    /// <summary>
    /// The reason for the conflict.
    /// </summary>
    public ConflictCodes ConflictCode { get; set; }

    /// <summary>
    /// A displayable informational message that may be displayed to the user upon receipt.
    /// </summary>
    public string Message { get; set; }
}
