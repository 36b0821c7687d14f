/*
 * Describes a wireless security mode by ID and name, and whether it requires a password, an SSID
 * or a channel.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class WirelessProfile
{
    public long ID { get; set; }

    public string Name { get; set; }

    public bool RequiresPassword { get; set; }

    public bool RequiresSSID { get; set; }

    public bool RequiresChannel { get; set; }
}
