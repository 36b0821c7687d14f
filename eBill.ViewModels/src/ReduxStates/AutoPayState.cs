/*
 * Holds an immutable snapshot of the autopay feature. It records whether autopay is on, which draw
 * days are offered for bank and for card methods and their defaults, and the current day and
 * method. It also holds in-progress flags for disabling and setting up, the loading status, alert
 * messages, the payment methods and the session from beginning autopay. Every value comes through
 * the constructor and can only be read afterwards.
 */
using eBill.Models;
using eBill.Models.Alerts;
using eBill.ViewModels.Base;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class AutoPayState
    {
        public bool AutopayEnabled { get; }
        public Lst<int> AvailableBankDrawDays { get; }
        public Lst<int> AvailableCardDrawDays { get; }
        /// <summary>
        /// This is nullable, unlike the two non-null default draw days, so the current day can be
        /// left without a value.
        /// </summary>
        public int? CurrentAutopayDay { get; }
        public string CurrentAutoPayMethodId { get; }
        public int DefaultBankDrawDay { get; }
        public int DefaultCardDrawDay { get; }
        public bool DisablingAutoPay { get; }
        /// <summary>
        /// Written as Base.LoadState here but taken as LoadState by the constructor; both resolve
        /// to the type in eBill.ViewModels.Base.
        /// </summary>
        public Base.LoadState LoadingAutopayData { get; }
        public Lst<AlertMessage> Messages { get; }
        public PaymentMethods PaymentMethods { get; }
        public BeginAutoPayResponse PaymentSession { get; }
        public bool SettingUpAutopay { get; }

        public AutoPayState(
            bool autopayEnabled,
            Lst<int> availableBankDrawDays,
            Lst<int> availableCardDrawDays,
            int? currentAutopayDay,
            string currentAutoPayMethodId,
            int defaultBankDrawDay,
            int defaultCardDrawDay,
            bool disablingAutoPay,
            LoadState loadingAutopayData,
            Lst<AlertMessage> messages,
            PaymentMethods paymentMethods,
            BeginAutoPayResponse paymentSession,
            bool settingUpAutopay)
        {
            AutopayEnabled = autopayEnabled;
            AvailableBankDrawDays = availableBankDrawDays;
            AvailableCardDrawDays = availableCardDrawDays;
            CurrentAutopayDay = currentAutopayDay;
            CurrentAutoPayMethodId = currentAutoPayMethodId;
            DefaultBankDrawDay = defaultBankDrawDay;
            DefaultCardDrawDay = defaultCardDrawDay;
            DisablingAutoPay = disablingAutoPay;
            LoadingAutopayData = loadingAutopayData;
            Messages = messages;
            PaymentMethods = paymentMethods;
            PaymentSession = paymentSession;
            SettingUpAutopay = settingUpAutopay;
        }
    }
}
