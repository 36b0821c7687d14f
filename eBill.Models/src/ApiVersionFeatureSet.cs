/*
 * Names the API version and the features available under it.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ApiVersionFeatureSet
{
    /// <summary>
    /// Indicates the version
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Always true whatever Version holds; it has no setter.
    /// </summary>
    public bool ContactWebUserSupported => true;
}
