/*
 * Wraps the CityState entries returned by a cities lookup as a sequence.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class GetCitiesResponse
{
    public IEnumerable<CityState> Cities { get; set; }
}
