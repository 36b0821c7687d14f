/*
 * Gathers the state of each feature into one root object that implements IAppState; this is the
 * type the store in the document is built on (IStore<AppState>). Each property is get-only and set
 * once by the constructor. Handlers replace individual values through With(...) path expressions
 * such as i => i.SecurityState.ChangingSecurityQuestion. NavMsgs keeps navigation messages as part
 * of state, which lets a reducer request a navigation change by returning a new value.
 */
using IS.Redux.Navigation;
using RaltaTix.Redux;
using RaltaTix.Functional;
using IS.Redux.Navigation.Navigation;

namespace eBill.ViewModels.ReduxStates
{
    public class AppState : IAppState
    {
        public AppConfigurationState AppConfigurationState { get; }
        public AutoPayState AutoPayState { get; }
        public CompanyInfoState CompanyInfoState { get; }
        public ContactState ContactState { get; }
        /// <summary>
        /// The property is named DepositState while its type is DepositsState, and With paths must
        /// use the property name.
        /// </summary>
        public DepositsState DepositState { get; }
        public DirectorySearchState DirectorySearchState { get; }
        public InvoiceState InvoiceState { get; }
        public LoginState LoginState { get; }
        /// <summary>
        /// The security-question success reducer replaces this list with a single SetAppRootMsg
        /// when the question was required.
        /// </summary>
        public Lst<INavMsg> NavMsgs { get; }
        public PaymentAuthorizationState PaymentAuthorizationState { get; }
        public PaymentHistoryState PaymentHistoryState { get; }
        public PaymentMethodsState PaymentMethodsState { get; }
        public PaymentState PaymentState { get; }
        public SecurityState SecurityState { get; }
        public TroubleTicketState TroubleTicketState { get; }
        public UserInfoState UserInfoState { get; }
        public RouterState RouterState { get; }
        public PrepaidState PrepaidState { get; }

        /// <summary>
        /// The parameter order does not follow the property declaration order, so positional
        /// callers must match this signature and not the list above.
        /// </summary>
        public AppState(Lst<INavMsg> navMsgs,
           AppConfigurationState appConfigurationState,
           LoginState loginState,
           CompanyInfoState companyInfoState,
           UserInfoState userInfoState,
           PaymentState paymentState,
           InvoiceState invoiceState,
           AutoPayState autoPayState,
           PaymentAuthorizationState paymentAuthorizationState,
           DirectorySearchState directorySearchState,
           PaymentHistoryState paymentHistoryState,
           TroubleTicketState troubleTicketState,
           DepositsState depositState,
           ContactState contactState,
           SecurityState securityState,
           PaymentMethodsState paymentMethodsState,
           RouterState routerState,
           PrepaidState prepaidState
            )
        {
            NavMsgs = navMsgs;
            AppConfigurationState = appConfigurationState;
            LoginState = loginState;
            CompanyInfoState = companyInfoState;
            UserInfoState = userInfoState;
            PaymentState = paymentState;
            InvoiceState = invoiceState;
            AutoPayState = autoPayState;
            PaymentAuthorizationState = paymentAuthorizationState;
            DirectorySearchState = directorySearchState;
            PaymentHistoryState = paymentHistoryState;
            TroubleTicketState = troubleTicketState;
            DepositState = depositState;
            ContactState = contactState;
            SecurityState = securityState;
            PaymentMethodsState = paymentMethodsState;
            RouterState = routerState;
            PrepaidState = prepaidState;
        }
    }
}
