/*
 * Holds the signed-in user's data: alerts and custom messages, the load state of account data, a
 * token, the current account id, the username and emails, the security question, available
 * accounts and contacts, the invoice delivery method, and flags for progress, account features and
 * required actions. Every property is get-only and set from the twenty constructor arguments, so
 * any change means a new instance. The default state starts account data at Loading.
 */
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.Models.Alerts;
using RaltaTix.Functional;
using eBill.Models;

namespace eBill.ViewModels.ReduxStates
{
    public class UserInfoState
    {
        public Lst<AlertMessage> Messages { get; }

        public Lst<CustomMessage> CustomMessages { get; }

        public LoadState AccountDataLoadState { get; }
        public string Token { get; }

        /// <summary>
        /// Starts at 0 in the default state; nothing here checks that it matches an entry in
        /// AvailableAccounts.
        /// </summary>
        public int CurrentAccountId { get; }
        public string Username { get; }
        public string PrimaryEmail { get; }
        public Lst<string> SecondaryEmails { get; }
        /// <summary>
        /// Null in the default state, while the list properties start empty, so check for null
        /// before use.
        /// </summary>
        public SecurityQuestion SecurityQuestion { get; }
        public Lst<AvailableAccount> AvailableAccounts { get; }
        public Lst<AccountContact> AccountContacts { get; }
        /// <summary>
        /// Starts as SendInvoice in the default state.
        /// </summary>
        public InvoiceDeliveryMethod InvoiceDeliveryMethod { get; }
        public bool IsUpdatingInvoicePreference { get; }
        public bool IsUpdatingEmail { get; }
        public bool HasDeposits { get; }
        public bool IsContactManager { get; }
        public bool SecurityQuestionRequired { get; }
        public bool PasswordResetRequired { get; }
        /// <summary>
        /// This is the only flag the default state sets to true; the other seven bools start false.
        /// </summary>
        public bool CanManageInvoicePreferences { get; }
        public bool IsPrepaid { get; }

        /// <summary>
        /// Eight bools end the parameter list in the same order as the properties. Because they
        /// share a type, a swapped pair compiles without error, so keep
        /// InitialStateProducer.GetUserInfoState in step with this order.
        /// </summary>
        public UserInfoState(
            Lst<AlertMessage> messages,
            Lst<CustomMessage> customMessages,
            LoadState accountDataLoadState,
            string token,
            int currentAccountId,
            string username,
            string primaryEmail,
            Lst<string> secondaryEmails,
            SecurityQuestion securityQuestion,
            Lst<AvailableAccount> availableAccounts,
            Lst<AccountContact> accountContacts,
            InvoiceDeliveryMethod invoiceDeliveryMethod,
            bool isUpdatingInvoicePreference,
            bool isUpdatingEmail,
            bool hasDeposits,
            bool isContactManager,
            bool securityQuestionRequired,
            bool passwordResetRequired,
            bool canManageInvoicePreferences,
            bool isPrepaid
            )
        {
            Messages = messages;
            CustomMessages = customMessages;
            AccountDataLoadState = accountDataLoadState;
            Token = token;
            CurrentAccountId = currentAccountId;
            Username = username;
            PrimaryEmail = primaryEmail;
            SecondaryEmails = secondaryEmails;
            SecurityQuestion = securityQuestion;
            AvailableAccounts = availableAccounts;
            AccountContacts = accountContacts;
            InvoiceDeliveryMethod = invoiceDeliveryMethod;
            IsUpdatingInvoicePreference = isUpdatingInvoicePreference;
            IsUpdatingEmail = isUpdatingEmail;
            HasDeposits = hasDeposits;
            IsContactManager = isContactManager;
            SecurityQuestionRequired = securityQuestionRequired;
            PasswordResetRequired = passwordResetRequired;
            CanManageInvoicePreferences = canManageInvoicePreferences;
            IsPrepaid = isPrepaid;
        }
    }
}
