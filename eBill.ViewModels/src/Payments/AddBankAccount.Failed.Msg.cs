/*
 * Carries the exception of a failed bank account add; Handler creates it, Failed.Handler clears
 * the adding flag and Failed.RxHandler reports the error.
 */
using System;
using RaltaTix.Functional;
using RaltaTix.Functional.Validation;
using RaltaTix.Redux;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public static partial class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }
                public Msg(Exception exception) => Exception = exception;
            }
        }
    }
}
