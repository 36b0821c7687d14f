/*
 * Wraps the LAN hosts reported for a device, each with its name, IP, MAC, vendor and interface
 * type.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class GetDeviceHostsResponse
{
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<LANDeviceHost> Hosts { get; set; }
}
