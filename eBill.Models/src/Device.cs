using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace eBill.Models;

/// <summary>
/// A router and the parts of its configuration the user may see or change. Each AllowAccessTo flag
/// gates the matching list or settings, so clients should check the flag before showing that
/// section. The lists may be null when not loaded.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public class Device
{
    /// <summary>
    /// The ID that represents this specific device for future use requests. E.g. get hosts for device
    /// </summary>
    public long DeviceID { get; set; }

    /// <summary>
    /// Indicates the type of router/provider.
    /// </summary>
    public long ModelID { get; set; }

    /// <summary>
    /// The hardware manufacturer of the device.
    /// </summary>
    public string Manufacturer { get; set; }

    /// <summary>
    /// An end-user friendly name that may be displayed to the user to identify the device. 
    /// May also have a configured friendly name set.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Indicates whether the IP access restrictions are specified by time or continuous.
    /// </summary>
    public bool IPRestrictionsAreDuringRange { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to know what DHCP reservations exist and add/remove them.
    /// </summary>
    public bool AllowAccessToDHCPReservations { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to know what IP access restrictions exist and add/remove them.
    /// </summary>
    public bool AllowAccessToIPRestriction { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to know what LAN hosts exist.
    /// </summary>
    public bool AllowAccessToLANHosts { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to know what LAN settings exist and to update them.
    /// </summary>
    public bool AllowAccessToLANSettings { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to know what port forwards exist and to create new ones.
    /// </summary>
    public bool AllowAccessToPortForwards { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to the web-based gateway/portal for this device.
    /// </summary>
    public bool AllowAccessToPortal { get; set; }

    /// <summary>
    /// Indicates that the authorized user has access to know what WiFi settings exist and to update them.
    /// </summary>
    public bool AllowAccessToWirelessSettings { get; set; }

    /// <summary>
    /// The IP access restrictions that exist on the device.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<IPAccessRestriction> IPAccessRestrictions { get; set; }

    /// <summary>
    /// The DHCP reservations set for this device.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<DHCPReservation> DHCPReservations { get; set; }

    /// <summary>
    /// The LAN settings configured for this device.
    /// </summary>
    public LANSettings LANSettings { get; set; }

    /// <summary>
    /// The port mappings that are defined on the device.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<PortMapping> PortMappings { get; set; }

    /// <summary>
    /// The WiFi networks exposed from the device
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<WirelessNetwork> WirelessNetworks { get; set; }
}
