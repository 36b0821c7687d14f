using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A city of the directory, with its state.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class CityState
{
    public string City { get; set; }

    public string State { get; set; }

    public override string ToString() => City;
}
