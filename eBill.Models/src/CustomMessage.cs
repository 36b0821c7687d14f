using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A notice shown on the listed pages between FromDate and ThruDate, ordered by DisplayIndex. Pages
/// starts out empty, not null.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class CustomMessage
{
    /// <summary>
    /// The severity for the custom message (could be informational, warning, critical)
    /// </summary>
    public string Severity { get; set; }

    /// <summary>
    /// The string value of the custom message
    /// Ex: "Payment processing unavailable until 3/9/2020"
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// The start date that the custom message is displayed
    /// </summary>
    public DateTime FromDate { get; set; }

    /// <summary>
    /// The end date that the custom message is displayed.
    /// Null if we no longer want to display the message (still active) 
    /// </summary>
    public DateTime? ThruDate { get; set; }

    /// <summary>
    /// The index that represents the relative display order for the custom messages
    /// </summary>
    public int DisplayIndex { get; set; }

    /// <summary>
    /// The list of pages that this message will be displayed on
    /// </summary>
    [SuppressMessage("Design", "CA2227:Collection properties should be read only")]
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<CustomMessagePage> Pages { get; set; } = new List<CustomMessagePage>();
}
