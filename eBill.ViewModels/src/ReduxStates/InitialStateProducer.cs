/*
 * Builds the application's starting AppState from a navigation list and seventeen default slices.
 * The navigation list holds a single SetAppRootMsg for SplashViewModel, and each slice comes from
 * its own static factory method. The whole state is wrapped in a Lazy, so the factories run on the
 * first Get call rather than in the constructor, and later Get calls return that same instance.
 * Defaults are mostly empty lists, empty strings, zeros, nulls and false flags, with each factory
 * setting its LoadState to Loading, Loaded or NoData.
 */
using System;
using eBill.Models;
using eBill.Models.Account;
using eBill.Models.Alerts;
using static eBill.Models.MyRouterSettings;
using static eBill.Models.StyleGuide;
using eBill.ViewModels.Base;
using eBill.ViewModels.Notices;
using eBill.ViewModels.Splash;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;

namespace eBill.ViewModels.ReduxStates
{
    public class InitialStateProducer : IInitialStateProducer<AppState>
    {

        /// <summary>
        /// Each producer has its own Lazy, so two producers yield two distinct states. In the
        /// default Lazy mode the factory runs at most once even with concurrent Get calls, and an
        /// exception it throws is cached and rethrown on each later Get.
        /// </summary>
        private readonly Lazy<AppState> _State;

        public InitialStateProducer()
        {
            // The eighteen arguments are positional and must follow AppState's constructor order.
            // The first argument is a navigation list containing one message that sets
            // SplashViewModel as the app root.
            _State = new Lazy<AppState>(() => new AppState(Lst<INavMsg>.Empty.Add(new SetAppRootMsg(typeof(SplashViewModel))),
                GetAppConfigurationState(),
                GetLoginState(),
                GetAppInfoState(),
                GetUserInfoState(),
                GetPaymentState(),
                GetInvoiceState(),
                GetAutopayState(),
                GetPaymentAuthorizationState(),
                GetDirectorySearchState(),
                GetPaymentHistoryState(),
                GetTroubleTicketState(),
                GetDepositState(),
                GetContactState(),
                GetSecurityState(),
                GetPaymentMethodsState(),
                GetRouterState(),
                GetPrepaidState()));
        }

        /// <summary>
        /// The first call runs the factories, and that is when DateTime.Now is read for the payment
        /// due date; later calls return the cached instance.
        /// </summary>
        public AppState Get()
        {
            return _State.Value;
        }

        static AppConfigurationState GetAppConfigurationState()
        {
            // The root type here is SplashViewModel, the same type the initial navigation message
            // sets as app root.
            return new AppConfigurationState(typeof(SplashViewModel), string.Empty, "System");
        }

        static LoginState GetLoginState()
        {
            return new LoginState(Lst<CompanyInfo>.Empty, false, false, false, false, string.Empty, string.Empty, false, false);
        }

        /// <summary>
        /// Despite its name, this method returns the CompanyInfoState slice.
        /// </summary>
        static CompanyInfoState GetAppInfoState()
        {
            return new CompanyInfoState(
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                false,
                string.Empty,
                false,
                string.Empty,
                string.Empty,
                false,
                Lst<NoticeWrapper>.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                LoadState.Loaded,
                Lst<CustomMessage>.Empty,
                Lst<Theme>.Empty,
                Lst<CustomMenuOption>.Empty,
                false,
                null,
                false);
        }

        static UserInfoState GetUserInfoState()
        {
            return new UserInfoState(
                Lst<AlertMessage>.Empty, 
                Lst<CustomMessage>.Empty,
                LoadState.Loading,
                string.Empty, 
                0, 
                string.Empty, 
                string.Empty,
                Lst<string>.Empty, 
                null, 
                Lst<AvailableAccount>.Empty, 
                Lst<AccountContact>.Empty, 
                InvoiceDeliveryMethod.SendInvoice, 
                false,
                false,
                false,
                false,
                false,
                false,
                true,
                false);
        }

        static PaymentState GetPaymentState()
        {
            // All four amounts start at zero. The due date is the local midnight that begins the
            // day thirty days after the factory runs: a first Get at 15:40 gives 00:00 thirty days
            // later, because .Date drops the time of day.
            return new PaymentState(
                Lst<AlertMessage>.Empty,
                decimal.Zero,
                decimal.Zero,
                decimal.Zero,
                decimal.Zero,
                DateTime.Now.AddDays(30).Date,
                null,
                null,
                false,
                false
                );
        }

        static InvoiceState GetInvoiceState()
        {
            return new InvoiceState(
            Lst<Invoice>.Empty,
            false,
            false
            );
        }


        /// <summary>
        /// Public, like GetPaymentAuthorizationState, so other code can get a fresh default
        /// AutoPayState without an instance; each call builds a new object. The two integer
        /// arguments start at -1, not 0, and the load state starts at Loading.
        /// </summary>
        public static AutoPayState GetAutopayState()
        {
            return new AutoPayState(
                false,
                Lst<int>.Empty,
                Lst<int>.Empty,
                null,
                null,
                -1,
                -1,
                false,
                LoadState.Loading,
                Lst<AlertMessage>.Empty,
                null,
                null,
                false
                );
        }

        /// <summary>
        /// Public and static. Each call returns a new default whose payment date and card expiry
        /// are both null.
        /// </summary>
        public static PaymentAuthorizationState GetPaymentAuthorizationState()
        {
            return new PaymentAuthorizationState(
                Guid.Empty,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                0,
                null,
                Lst<AutoRenewItem>.Empty,
                decimal.Zero,
                decimal.Zero,
                decimal.Zero,
                decimal.Zero,
                null,
                null,
                null,
                false
                );
        }

        static DirectorySearchState GetDirectorySearchState()
        {
            return new DirectorySearchState(
                Lst<CityState>.Empty,
                false,
                false,
                Lst<DirectoryListing>.Empty,
                Lst<AlternateListing>.Empty
                );
        }

        static PaymentHistoryState GetPaymentHistoryState()
        {
            return new PaymentHistoryState(
                false,
                Lst<PastPayment>.Empty);
        }

        static TroubleTicketState GetTroubleTicketState()
        {
            return new TroubleTicketState(
                Lst<TroubleTicket>.Empty,
                Lst<Service>.Empty,
                false,
                false,
                false);
        }

        /// <summary>
        /// The two lookup lists are qualified through Models.AccountContactSettings because this
        /// file's using static lines bring in only MyRouterSettings and StyleGuide.
        /// </summary>
        static ContactState GetContactState()
        {
            return new ContactState(
                false,
                false,
                false,
                null,
                Lst<AccountContact>.Empty,
                Lst<Models.AccountContactSettings.ContactPhoneType>.Empty,
                Lst<Models.AccountContactSettings.ContactType>.Empty
                );
        }

        static DepositsState GetDepositState()
        {
            return new DepositsState(
                Lst<DepositDetail>.Empty,
                false);
        }

        static SecurityState GetSecurityState()
        {
            return new SecurityState(
                Lst<SecurityQuestion>.Empty,
                false,
                false,
                false
                );
        }

        /// <summary>
        /// PaymentMethods and the selected id start as null, with the load state at Loading.
        /// AllowsNewBankAccounts starts true while AllowsBankAccounts starts false.
        /// </summary>
        static PaymentMethodsState GetPaymentMethodsState()
        {
            return new PaymentMethodsState(
                false,
                LoadState.Loading,
                null,
                null,
                false,
                false,
                false,
                false,
                true,
                false,
                false
                );
        }

        /// <summary>
        /// Devices start as Loading but LAN hosts start as NoData, and the selected device id
        /// starts at 0.
        /// </summary>
        static RouterState GetRouterState()
        {
            return new RouterState(
                false,
                Lst<Device>.Empty,
                0,
                Lst<LANDeviceHost>.Empty,
                Lst<InternetApplication>.Empty,
                LoadState.Loading,
                LoadState.NoData,
                false,
                false
                );
        }

        /// <summary>
        /// Prepaid payment methods start as Loading, with a null PaymentMethods object and empty
        /// auto-renew and plan lists.
        /// </summary>
        static PrepaidState GetPrepaidState()
        {
            return new PrepaidState(
                LoadState.Loading,
                null,
                Lst<AutoRenewItem>.Empty,
                Lst<PrepaidPlanItem>.Empty,
                false
                );
        }

    }
}
