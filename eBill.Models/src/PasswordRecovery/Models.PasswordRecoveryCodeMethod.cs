/*
 * Stores each code delivery method as one byte holding a letter's character code.
 */
namespace eBill.Models.PasswordRecovery
{
    public enum PasswordRecoveryCodeMethod : byte
    {
        Email = (byte)'E',
        Phone = (byte)'P',
        SMS = (byte)'S'
    }
}
