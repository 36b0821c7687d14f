/*
 * Lists second-factor methods; None is 0, and SMS and PHONE_CALL are other names for Sms and Call.
 */
namespace eBill.Models.Registration
{
    public enum TwoFactorAuthMethod
    {
        None,
        Sms,
        Call,
        SMS = Sms,
        PHONE_CALL = Call
    }
}
