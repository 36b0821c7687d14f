/*
 * Requests that a bank account be added. It is both a store message and a MediatR request: as a
 * message it sets the adding flag through StartedHandler and starts Handler, and as a request
 * Request posts it.
 */
using eBill.Models;
using RaltaTix.Functional;
using RaltaTix.Functional.Validation;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public class Msg : IMsg, IRequest
        {
            public string NameOnBankAccount { get; }
            public string BankRoutingNumber { get; }
            public string BankAccountNumber { get; }
            public BankAccountType AccountType { get; }

            /// <summary>
            /// Values are stored exactly as given, with no checks on empty or malformed numbers.
            /// </summary>
            public Msg(string nameOnBankAccount, string bankRoutingNumber, string bankAccountNumber, BankAccountType accountType)
            {
                NameOnBankAccount = nameOnBankAccount;
                BankRoutingNumber = bankRoutingNumber;
                BankAccountNumber = bankAccountNumber;
                AccountType = accountType;
            }
        }
    }
}
