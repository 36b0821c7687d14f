/*
 * Holds sign-in and registration data: locally known companies, progress flags for signing in,
 * finding a billing account, registering and loading companies, an invoice number, a sample URL
 * and two registration options.
 */
using eBill.Models;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class LoginState
    {
        public Lst<CompanyInfo> LocalCompanies { get; }
        public bool SigningIn { get; }
        public bool FindingBillingAccount { get; }
        public bool RegisteringAccount { get; }
        public bool IsLoadingCompanies { get; }
        public string InvoiceNumber { get; }
        public string InvoiceSampleUrl { get; }
        public bool AllowsPhoneRegistration { get; }
        public bool AllowsInvoiceRegistration { get; }


        /// <summary>
        /// The nine arguments are positional and come in runs of the same type (four bools, two
        /// strings, two bools), so a swapped pair still compiles. The default state passes all
        /// flags false and both strings empty.
        /// </summary>
        public LoginState(Lst<CompanyInfo> localCompanies, bool signingIn, bool findingBillingAccount, bool registeringAccount, bool isLoadingCompanies, string invoiceNumber, string invoiceSampleUrl, bool allowsPhoneRegistration, bool allowsInvoiceRegistration)
        {
            LocalCompanies = localCompanies;
            SigningIn = signingIn;
            FindingBillingAccount = findingBillingAccount;
            RegisteringAccount = registeringAccount;
            IsLoadingCompanies = isLoadingCompanies;
            InvoiceNumber = invoiceNumber;
            InvoiceSampleUrl = invoiceSampleUrl;
            AllowsPhoneRegistration = allowsPhoneRegistration;
            AllowsInvoiceRegistration = allowsInvoiceRegistration;
        }
    }
}
