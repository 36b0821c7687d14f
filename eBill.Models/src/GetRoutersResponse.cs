/*
 * Wraps the list of Device entries, each a router with its access flags and settings.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class GetRoutersResponse
{
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<Device> Devices { get; set; }
}
