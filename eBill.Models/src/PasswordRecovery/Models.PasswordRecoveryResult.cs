/*
 * Password recovery outcomes, each a byte holding one letter's code; none is 0, so a default value
 * matches no outcome.
 */
namespace eBill.Models.PasswordRecovery
{
    public enum PasswordRecoveryResult : byte
    {
        NoBillingAccount = (byte)'B',
        NoEmailMatch = (byte)'E',
        FailedToSendCode = (byte)'F',
        WebUserInactive = (byte)'I',
        MultipleEmailMatch = (byte)'M',
        NoSecurityQuestionSet = (byte)'Q',
        Success = (byte)'S',
        SessionTimeout = (byte)'T'
    }
}
