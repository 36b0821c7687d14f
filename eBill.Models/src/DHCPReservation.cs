using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Pins an IP address on the LAN to one device's MAC address.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class DHCPReservation
{
    /// <summary>
    /// The IP address reserved on the LAN.
    /// </summary>
    public string IPAddress { get; set; }

    /// <summary>
    /// The MAC address of the LAN device the address is reserved for.
    /// </summary>
    public string MACAddress { get; set; }
}
