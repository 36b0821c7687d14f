/*
 * Builds the dashboard's bindable state by projecting slices of the Redux AppState into read-only
 * reactive properties, and turns user actions into store messages. Each property re-evaluates
 * whenever its projected slice changes, and several are derived by combining others. Commands
 * either return a single message or dispatch a sequence that selects a detail view model by type
 * and requests its data. Every subscription is added to Disposables, so their lifetime follows
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Alerts;
using eBill.ViewModels.AccountOverview;
using eBill.ViewModels.AutoPay;
using eBill.ViewModels.Base;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.Invoices;
using eBill.ViewModels.Login;
using eBill.ViewModels.Notices;
using eBill.ViewModels.Payments;
using eBill.ViewModels.PaymentHistory;
using eBill.ViewModels.Prepaid;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.Dashboard
{
    public class DashboardViewModel : BaseReduxVM
    {
        public DashboardViewModel(IStore<AppState> store) : base(store, CustomMessageLocation.Dashboard)
        {
            // Each emission of either the store's messages or the custom messages rebuilds the
            // whole list: the store alerts are wrapped and the custom messages appended. Results
            // are marshalled to the UI dispatcher before the property updates.
            Messages = Store.Project(i => i.UserInfoState.Messages)
                .CombineLatest(_CustomMessages, (alerts, customMessages) => alerts
                    .Select(a => new AlertWrapper(a))
                    .AddRange(customMessages))
                .ObserveOnUIDispatcher()
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PrepaidPlans = Store
                .Project(i => i.PrepaidState.Plans)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Shares its source with CurrentPayment: any positive RemainingDue means a purchase is
            // pending, while zero or a negative amount yields false.
            HasUpcomingPrepaidPurchase = Store
                .Project(i => i.PaymentState.RemainingDue)
                .Select(i => i > 0)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Loading takes priority over the account count. Otherwise at least one account gives
            // Ready and an empty list gives Errored; for example, a finished load with 0 accounts
            // is Errored. The property starts as Errored until both projections have emitted.
            AccountStatus = Store.Project(i => i.UserInfoState.AccountDataLoadState)
                .CombineLatest(
                    Store.Project(i => i.UserInfoState.AvailableAccounts),
                    (accountDataLoadState, accounts) => accountDataLoadState == LoadState.Loading ? AccountState.Loading : accounts.Count > 0 ? AccountState.Ready : AccountState.Errored)
                .ToReadOnlyReactiveProperty(AccountState.Errored)
                .AddTo(Disposables);

            IsPrepaidPlan = Store
                .Project(i => i.UserInfoState.IsPrepaid)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            CurrentPayment = Store
                .Project(i => i.PaymentState.RemainingDue)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PaymentDueDate = Store
                .Project(i => i.PaymentState.PaymentDueDate)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            LastPaymentDate = Store
                .Project(i => i.PaymentState.LastPaymentDate)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            IsAutoPayEnabled = Store
                .Project(i => i.AutoPayState.AutopayEnabled)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            IsEnrolledInPaperlessInvoices = Store
                .Project(i => i.UserInfoState.InvoiceDeliveryMethod)
                .Select(i => i == InvoiceDeliveryMethod.Paperless)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            HasNewNotices = Store
                .Project(i => i.CompanyInfoState.Notices)
                .Select(n => n.Any(item => !item.IsRead))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // True only when all three hold: for example, AutoPay on and paperless on with one
            // unread notice still gives false, because HasNewNotices is true.
            TasksComplete = IsAutoPayEnabled
                .CombineLatest(IsEnrolledInPaperlessInvoices, HasNewNotices,
                    (isAutoPayEnabled, isEnrolledInPaperlessInvoices, hasNewNotices) => isAutoPayEnabled
                        && isEnrolledInPaperlessInvoices && !hasNewNotices)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            CompanyHomepage = Store
                .Project(i => i.CompanyInfoState.CompanyHomePage)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            CompanyECommSite = Store
                .Project(i => i.CompanyInfoState.CompanyECommSite)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Can execute only while no account load is running, so a second request cannot start
            // until the current one leaves the Loading state. The lambda returns the message
            // rather than dispatching it.
            LoadAccountDataCommand = this.CreateCommand(() => new RetrieveAccountInfo.Msg(shouldNavigate: false),
                canExecuteSource: Store.Project(i => i.UserInfoState.AccountDataLoadState).Select(b => b != LoadState.Loading));

            SignOutCommand = this.CreateCommand(() => new Logout.Msg());

            // The payment overview load is dispatched before the detail view is set, whereas the
            // other navigation commands below set the detail first and then request their data.
            ShowBillPayCommand = this.CreateCommand(() =>
            {
                Store.Dispatch(new LoadPaymentOverview.Msg());
                Store.Dispatch(new SetDetail.Msg(typeof(BeginBillPayViewModel)));
            });

            SetupAutoPayCommand = this.CreateCommand(() =>
            {
                Store.Dispatch(new SetDetail.Msg(typeof(ManageAutoPayViewModel)));
                Store.Dispatch(new ViewModels.AutoPay.LoadAutoPayInfo.Msg());
            });

            ViewInvoicePreferencesCommand = this.CreateCommand(() =>
            {
                Store.Dispatch(new SetDetail.Msg(typeof(InvoicePreferencesViewModel)));
                Store.Dispatch(new RetrieveAccountInfo.Msg(shouldNavigate: false));
            });

            // Passing HasNewNotices as the can-execute source enables this command only while at
            // least one notice is unread.
            ShowNoticesCommand = this.CreateCommand(() => new SetDetail.Msg(typeof(NoticesViewModel)), HasNewNotices);

            ShowPaymentHistoryCommand = this.CreateCommand(() =>
            {
                Store.Dispatch(new SetDetail.Msg(typeof(PaymentHistoryViewModel)));
                Store.Dispatch(new LoadPaymentHistory.Msg());
            });

            ShowPaymentManagementCommand = this.CreateCommand(() =>
            {
                Store.Dispatch(new SetDetail.Msg(typeof(PrepaidManagementViewModel)));
                Store.Dispatch(new LoadPrepaidPaymentMethods.Msg());
            });

            // The URL is read from the property when the command runs, not at construction, so it
            // reflects the latest store value.
            OpenHomepageCommand = this.CreateCommand(() => new ViewModels.Utilities.OpenWebsite.Msg(CompanyHomepage.Value));
            // Falls back to the homepage when the e-commerce address is null or empty.
            OpenECommCommand = this.CreateCommand(() => new ViewModels.Utilities.OpenWebsite.Msg(
                string.IsNullOrEmpty(CompanyECommSite.Value) ? CompanyHomepage.Value : CompanyECommSite.Value));
        }

        public ReadOnlyReactiveProperty<bool> IsPrepaidPlan { get; }

        public ReadOnlyReactiveProperty<Lst<PrepaidPlanItem>> PrepaidPlans { get; }

        public ReadOnlyReactiveProperty<bool> HasUpcomingPrepaidPurchase { get; }

        public ReadOnlyReactiveProperty<AccountState> AccountStatus { get; }

        public ReadOnlyReactiveProperty<decimal> CurrentPayment { get; }

        public ReadOnlyReactiveProperty<DateTime> PaymentDueDate { get; }

        public ReadOnlyReactiveProperty<DateTime?> LastPaymentDate { get; }

        public ReadOnlyReactiveProperty<bool> IsAutoPayEnabled { get; }

        public ReadOnlyReactiveProperty<bool> IsEnrolledInPaperlessInvoices { get; }

        public ReadOnlyReactiveProperty<bool> TasksComplete { get; }

        public ReadOnlyReactiveProperty<bool> HasNewNotices { get; }

        public ReadOnlyReactiveProperty<string> CompanyHomepage { get; }

        public ReadOnlyReactiveProperty<string> CompanyECommSite { get; }

        public ReactiveCommand ShowBillPayCommand { get; }

        public ReactiveCommand SetupAutoPayCommand { get; }

        public ReactiveCommand ViewInvoicePreferencesCommand { get; }

        public ReactiveCommand LoadAccountDataCommand { get; }

        public ReactiveCommand ShowNoticesCommand { get; }

        public ReactiveCommand ShowPaymentManagementCommand { get; }

        public ReactiveCommand ShowPaymentHistoryCommand { get; }

        public ReactiveCommand SignOutCommand { get; }

        public ReactiveCommand OpenHomepageCommand { get; }

        public ReactiveCommand OpenECommCommand { get; }
    }
}
