/*
 * Signals a successful bank account add; it carries no data, only its type matters.
 */
using RaltaTix.Functional;
using RaltaTix.Redux;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public static partial class Succeeded
        {
            public class Msg : IMsg
            {
            }
        }
    }
}
