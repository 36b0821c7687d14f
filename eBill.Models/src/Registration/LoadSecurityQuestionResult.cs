using eBill.Models.Account;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.Registration;

/// <summary>
/// Security questions asked in turn. Failing them all ends the registration attempt.
/// </summary>
[SuppressMessage("Design", "CA1062:Validate arguments of public methods")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class LoadSecurityQuestionResult
{
    /// <summary>
    /// The list of questions that the customer may be asked in succession before registration is considered failed.
    /// </summary>
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<SecurityQuestion> Questions { get; set; }
}
