using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// One WiFi network on a router. Mode should be the ID of an entry in Modes, and that entry's
/// Requires flags say which of Password, SSID and Channel must be filled in. Channel should be one
/// of AvailableChannels.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class WirelessNetwork
{
    /// <summary>
    /// The type of SSID
    /// </summary>
    public WifiType Type { get; set; }

    /// <summary>
    /// The user-friendly display name for the WiFi network. Where appropriate, this might match what is configured in the SSID field.
    /// </summary>
    public string WifiName { get; set; }

    /// <summary>
    /// The configured wireless SSID to be broadcast.
    /// </summary>
    public string SSID { get; set; }

    /// <summary>
    /// The secret wifi password to access a private SSID.
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// The security/security-type to multiplex for the wifi SSID
    /// </summary>
    public long Mode { get; set; }

    /// <summary>
    /// The available security mode names and their respective values.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<WirelessProfile> Modes { get; set; }

    /// <summary>
    /// The wireless channel to broadcast the SSID on.
    /// </summary>
    public long Channel { get; set; }

    /// <summary>
    /// The available channels and the order they should be presented in.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<long> AvailableChannels { get; set; }
}
