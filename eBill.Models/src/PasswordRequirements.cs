using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Password rules sent to the client: display text, a strength level and a regex to check against
/// before submitting.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1056:URI properties should not be strings")]
public class PasswordRequirements
{
    /// <summary>
    /// Text telling the customer why password failed
    /// </summary>
    public string PasswordRequirementText { get; set; }

    /// <summary>
    /// Strength of the password from 0-4, 4 being the strongest.
    /// </summary>
    public PasswordStrength PasswordStrength { get; set; }

    /// <summary>
    /// RegexPattern to validate password
    /// </summary>
    public string RegexPattern { get; set; }
}
