using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A trouble ticket. The doc comments say that, by status, exactly one of SolutionDate and
/// ReportedDate is set.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class TroubleTicket
{
    /// <summary>
    /// The number for the trouble ticket
    /// </summary>
    public int TicketNumber { get; set; }

    /// <summary>
    /// The trouble ticket description in its string format
    /// </summary>
    public string TroubleDescription { get; set; }

    /// <summary>
    /// The date that the trouble ticket was resolved. Only has a solution date when the trouble ticket is resolved, and null when the trouble ticket is still pending resolution.
    /// </summary>
    public DateTime? SolutionDate { get; set; }

    /// <summary>
    /// The date that the trouble ticket was report. Only has a reported date when the trouble ticket is pending resolution, and null when the trouble ticket is resolved.
    /// </summary>
    public DateTime? ReportedDate { get; set; }

    /// <summary>
    /// Indicates the status of the trouble ticket; whether it is open and still pending resolution, or closed and resolved.
    /// </summary>
    public Status TicketStatus { get; set; }
}
