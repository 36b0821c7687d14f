/*
 * Describes one service by ID, service and product names, and the zip code of its service address.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class Service
{
    public int ServiceID { get; set; }

    public string ServiceName { get; set; }

    public string ProductName { get; set; }

    public string ServiceAddressZipCode { get; set; }
}
