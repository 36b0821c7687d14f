/*
 * Lists Wi-Fi network kinds; Default is 0, the value an unset field holds.
 */
namespace eBill.Models
{
    public enum WifiType
    {
        Default,
        Guest,
        TwoFour,
        TwoFourGuest,
        Five,
        FiveGuest
    }
}
