using eBill.Models.Account;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.PasswordRecovery;

/// <summary>
/// Represents a response to sending a password recovery code. The response informs the receiver of whether a
/// security question will be required to recover the password for the account, the question (if any) they must answer, and the password strength and rules.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ValidateRecoveryCodeResponse
{
    /// <summary>
    /// The security question (if any) that must be answered to recover the password.
    /// </summary>
    public string SecurityQuestion { get; set; }

    /// <summary>
    /// Whether the security question must be answered in addition to validating the verification code.
    /// </summary>
    public bool SecurityQuestionRequired { get; set; }

    /// <summary>
    /// The password requirements for this recovery session because of the customer's text and site password settings.
    /// </summary>
    public PasswordRequirements PasswordRequirement { get; set; }
}
