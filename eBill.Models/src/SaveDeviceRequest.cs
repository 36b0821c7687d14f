/*
 * Wraps a single Device as the body of a request to save it.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1056:URI properties should not be strings")]
public class SaveDeviceRequest
{
    public Device Device { get; set; }
}
