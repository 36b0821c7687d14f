using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A router port forward from ExternalPort to InternalPort on InternalClient. When IsTCP is false,
/// the mapping is not for TCP.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class PortMapping
{
    /// <summary>
    /// Indicates whether the port mapping is active and enabled.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// The external port before NAT.
    /// </summary>
    public long ExternalPort { get; set; }

    /// <summary>
    /// The internal port after NAT.
    /// </summary>
    public long InternalPort { get; set; }

    /// <summary>
    /// The LAN client/host IP that the device should forward traffic to.
    /// </summary>
    public string InternalClient { get; set; }

    /// <summary>
    /// Indicates whether the port mapping is for TCP protocol.
    /// </summary>
    public bool IsTCP { get; set; }
}
