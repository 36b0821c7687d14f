/*
 * Ranks password strength in order, from Weak as 0 to Strongest as 3.
 */
namespace eBill.Models
{
    public enum PasswordStrength
    {
        Weak,
        Medium,
        Strong,
        Strongest
    }
}
