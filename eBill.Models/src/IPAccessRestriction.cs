using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// A time window on the listed weekdays during which a device's access is limited. StartTime and
/// EndTime are in the device's local time. Device.IPRestrictionsAreDuringRange tells whether the
/// window applies or access is restricted continuously.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1720:Identifier contains type name")]
[SuppressMessage("Design", "CA1021:Avoid out parameters")]
public class IPAccessRestriction
{
    /// <summary>
    /// The MAC address for the access restriction.
    /// </summary>
    public string MACAddress { get; set; }

    /// <summary>
    /// The time (device local time) restriction should begin during allowed days.
    /// </summary>
    public TimeSpan StartTime { get; set; }

    /// <summary>
    /// The time (device local time) restriction should end during allowed days.
    /// </summary>
    public TimeSpan EndTime { get; set; }

    /// <summary>
    /// Access applies on Sundays
    /// </summary>
    public bool Sunday { get; set; }

    /// <summary>
    /// Access applies on Mondays
    /// </summary>
    public bool Monday { get; set; }

    /// <summary>
    /// Access applies on Tuesdays
    /// </summary>
    public bool Tuesday { get; set; }

    /// <summary>
    /// Access applies on Wednesdays
    /// </summary>
    public bool Wednesday { get; set; }

    /// <summary>
    /// Access applies on Thursdays
    /// </summary>
    public bool Thursday { get; set; }

    /// <summary>
    /// Access applies on Fridays
    /// </summary>
    public bool Friday { get; set; }

    /// <summary>
    /// Access applies on Saturdays
    /// </summary>
    public bool Saturday { get; set; }
}
