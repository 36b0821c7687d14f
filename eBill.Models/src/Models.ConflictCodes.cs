/*
 * Names conflict conditions as numeric codes, with None set to -1 rather than the default 0.
 */
namespace eBill.Models
{
    public enum ConflictCodes
    {
        EmailNotVerified = 0,
        PasswordResetRequired = 1,
        SecurityQuestionChangeRequired = 2,
        NoBillingAccount = 3,
        /// <summary>
        /// Implicitly 4, following the explicit 3.
        /// </summary>
        InactiveAccount,
        /// <summary>
        /// Implicit numbering continues, giving 5 here and 6 to DuplicateSessionDetected.
        /// </summary>
        WebLoginPasswordConflict,
        DuplicateSessionDetected,
        None = -1,
        /// <summary>
        /// Alias sharing the value 2.
        /// </summary>
        SecurityQuestionRequired = SecurityQuestionChangeRequired
    }
}
