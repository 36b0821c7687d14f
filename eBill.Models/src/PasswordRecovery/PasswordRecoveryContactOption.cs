using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.PasswordRecovery;

/// <summary>
/// Represents an email or phone number that can be used to send a verification token for account recovery.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class PasswordRecoveryContactOption
{
    /// <summary>
    /// The type of contact.
    /// </summary>
    public PasswordRecoveryCodeMethod ContactMethod { get; set; }

    /// <summary>
    /// The masked display option for the phone number or email address.
    /// </summary>
    public string MaskedContactDisplayOption { get; set; }
}
