using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.PasswordRecovery;

/// <summary>
/// Starts a password recovery session. Send SessionID on the following requests, and let the user
/// choose one of ContactOptions to receive a code.
/// </summary>
[SuppressMessage("Design", "CA1720:Identifier contains type name")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class PasswordRecoveryLookupResponse
{
    /// <summary>
    /// A guid value representing a password recovery session.
    /// May be used on subsequent validation requests.
    /// </summary>
    public Guid SessionID { get; set; }

    /// <summary>
    /// A set of phone numbers and email addresses that may be used to obtain a verification code from the server.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<PasswordRecoveryContactOption> ContactOptions { get; set; }
}

/// <summary>
/// Represents a response to validating the security question during password recovery.
/// </summary>
[SuppressMessage("Design", "CA1062:Validate arguments of public methods")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class PasswordRecoveryValidateSecurityQuestionResponse
{
    /// <summary>
    /// Text telling the customer why password failed
    /// </summary>
    public string PasswordRequirementText { get; set; }

    /// <summary>
    /// The strength the new password must reach.
    /// </summary>
    public PasswordStrength PasswordStrength { get; set; }

    /// <summary>
    /// Regex the new password must match.
    /// </summary>
    public string RegexPattern { get; set; }
}
