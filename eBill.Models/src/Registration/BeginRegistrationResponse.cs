using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.Registration;

/// <summary>
/// Result of starting registration. TwoFactorMethod only matters when Status calls for a two-factor
/// challenge.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class BeginRegistrationResponse
{
    /// <summary>
    /// High-level status of this account.
    /// </summary>
    public RegistrationStatus Status { get; set; }

    /// <summary>
    /// If the status is TwoFactorChallenge, the type of challenge the customer must complete.
    /// </summary>
    public TwoFactorAuthMethod TwoFactorMethod { get; set; }
}
