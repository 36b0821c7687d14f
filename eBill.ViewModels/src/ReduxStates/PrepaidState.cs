/*
 * Holds prepaid account data: payment methods and their load state, auto-renew items, available
 * plans, and a flag for setting up auto-renew.
 */
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class PrepaidState
    {

        /// <summary>
        /// This is a LoadState, not a bool; the default state starts it at Loading with
        /// PaymentMethods null.
        /// </summary>
        public LoadState LoadingPaymentMethods { get; }

        public PaymentMethods PaymentMethods { get; }

        public Lst<AutoRenewItem> AutoRenewItems { get; }

        public Lst<PrepaidPlanItem> Plans { get; }

        public bool SettingUpAutoRenew { get; }

        public PrepaidState(
            LoadState loadingPaymentMethods,
            PaymentMethods paymentMethods,
            Lst<AutoRenewItem> autoRenewItems,
            Lst<PrepaidPlanItem> plans,
            bool settingUpAutoRenew)
        {
            LoadingPaymentMethods = loadingPaymentMethods;
            PaymentMethods = paymentMethods;
            AutoRenewItems = autoRenewItems;
            Plans = plans;
            SettingUpAutoRenew = settingUpAutoRenew;
        }
    }

}
