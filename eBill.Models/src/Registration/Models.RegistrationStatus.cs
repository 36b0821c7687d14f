/*
 * Lists the outcomes of a registration check: Success is 0, and each problem found has its own
 * value.
 */
namespace eBill.Models.Registration
{
    public enum RegistrationStatus
    {
        Success,
        InvalidPhoneNumber,
        InvalidInvoiceNumber,
        AmountDueRequired,
        InvalidInvoiceOrAmountDue,
        SpecifyPhoneOrInvoiceOnly,
        NoAccount,
        AlreadyInUse,
        MustBeWireless,
        InactiveService,
        NoPrimaryContactPhone,
        SmtpError,
        InvalidCode,
        NoCodeExists,
        SelfEnrollmentNotAllowed,
        InactiveAccount,
        CodeExpired,
        /// <summary>
        /// SUCCESS shares 0 with Success, so either name matches a zero result.
        /// </summary>
        SUCCESS = Success
    }
}
