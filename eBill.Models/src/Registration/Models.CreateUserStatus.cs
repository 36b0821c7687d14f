/*
 * Lists the outcomes of creating a web user: Succeeded is 0, and each failure reason has its own
 * number.
 */
namespace eBill.Models.Registration
{
    public enum CreateUserStatus
    {
        Succeeded,
        FailedUnknownReason,
        FailedInvalidCharacter,
        FailedUserNameAlreadyExists,
        FailedInvalidNameLength,
        FailedInvalidPasswordLength,
        FailedInvalidWebAnswerLength,
        FailedInvalidEmailAddress,
        FailedInvalidAmount,
        FailedAccountInUseByOther,
        FailedSelfEnrollmentNotAllowed,
        FailedAccountInactive,
        FailedInvalidSecurityQuestion,
        FailedRegistrationProcessNotStarted,
        FailedIncorrectCode,
        FailedPasswordMinimumRequirementsNotMet,
        FailedExternalLoginAlreadyExists,
        FailedCodeExpired,
        /// <summary>
        /// Success shares 0 with Succeeded, so a default CreateUserStatus reads as success, and a
        /// switch cannot list both names.
        /// </summary>
        Success = Succeeded
    }
}
