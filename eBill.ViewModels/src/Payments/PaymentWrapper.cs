using eBill.Models;
using eBill.ViewModels.Extensions;
using System;

namespace eBill.ViewModels.Payments
{
    /// <summary>
    /// Used to encapsulate objects of BankAccount and CreditCard objects.
    /// </summary>
    public class PaymentWrapper
    {
        public string Name { get; }
        public string LastFour { get; }
        public string ID { get; }
        public DateTime? ExpirationDate { get; }
        public PaymentType Type { get; }
        public string Institution { get; }
        public bool IsForAutoPay { get; }
        public bool CanUpdate { get; }

        /// <summary>
        /// Initializes a payment wrapper from an ACH Bank Account
        /// </summary>
        /// <param name="bankAccount">An ACH Bank Account</param>
        public PaymentWrapper(BankAccount bankAccount)
        {
            // Display name such as "Checking **** 1234", assuming AccountType renders that way; it
            // is also the sort key and ToString result.
            Name = $"{bankAccount.AccountType} **** {bankAccount.LastFourBankAccountNumber}";
            LastFour = bankAccount.LastFourBankAccountNumber;
            ID = bankAccount.BankAccountID;
            // Type holds the account type rather than a card type, and RequestHandler uses
            // IsBankEnum on it to choose the bank or card route.
            Type = (PaymentType)bankAccount.AccountType;
            Institution = bankAccount.BankName;
            IsForAutoPay = bankAccount.EnrolledInAutoPay;
        }

        /// <summary>
        /// Initilizes a payment wrapper from a Credit Card
        /// </summary>
        public PaymentWrapper(CreditCard creditCard)
        {
            Name = $"{creditCard.CardType} **** {creditCard.LastFourCardNumber}";
            LastFour = creditCard.LastFourCardNumber;
            ID = creditCard.CreditCardID;
            // Only cards carry an expiration date and CanUpdate; bank wrappers leave them null and
            // false.
            ExpirationDate = creditCard.ExpireDate;
            Type = (PaymentType)creditCard.CardType;
            Institution = creditCard.CardType.ToReadableString();
            IsForAutoPay = creditCard.EnrolledInAutoPay;
            CanUpdate = true;
        }

        public override string ToString() => Name;
    }
}
