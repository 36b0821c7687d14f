using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Object that represents the response of trouble tickets as a list
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class TroubleTicketListResponse
{
    /// <summary>
    /// The list of TroubleTickets to be displayed
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<TroubleTicket> TroubleTickets { get; set; }
}
