namespace eBill.ViewModels.MyRouter.PortForwarding
{
    /// <summary> The protocol a port forward applies to (PortMapping.IsTCP). </summary>
    public enum TransportType
    {
        TCP,
        UDP
    }
}
