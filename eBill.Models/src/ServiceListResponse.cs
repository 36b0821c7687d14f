/*
 * Wraps the list of Service entries returned by a service listing.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ServiceListResponse
{
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<Service> Services { get; set; }
}
