using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A device seen on the router's LAN, connected by ethernet or WiFi.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1720:Identifier contains type name")]
public class LANDeviceHost
{
    /// <summary>
    /// Stored name of the LAN device.
    /// </summary>
    public string HostName { get; set; }

    /// <summary>
    /// The current IP address that the host is using on the LAN.
    /// </summary>
    public string IPAddress { get; set; }

    /// <summary>
    /// The MAC address of the LAN device,
    /// </summary>
    public string MACAddress { get; set; }

    /// <summary>
    /// The hardware vendor of the device.
    /// </summary>
    public string Vendor { get; set; }

    /// <summary>
    /// Either ethernet or WiFi.
    /// </summary>
    public string InterfaceType { get; set; }
}
