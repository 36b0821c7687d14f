/*
 * Carries a device's LAN values, and each one has an Is...Visible flag for whether it is shown;
 * only the property names link a flag to its value.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class LANSettings
{
    public bool IsDHCPServerEnableVisible { get; set; }

    public bool IsStartingDHCPAddressVisible { get; set; }

    public bool IsEndingDHCPAddressVisible { get; set; }

    public bool IsDNSServersVisible { get; set; }

    public bool IsRouterIPAddressVisible { get; set; }

    public bool IsSubnetMaskVisible { get; set; }

    /// <summary>
    /// This is the value of the DHCP server switch; IsDHCPServerEnableVisible is its visibility
    /// flag.
    /// </summary>
    public bool DHCPEnabled { get; set; }

    public string StartingDHCPAddress { get; set; }

    public string EndingDHCPAddress { get; set; }

    public string DNSServer { get; set; }

    public string RouterIPAddress { get; set; }

    public string SubnetMask { get; set; }
}
