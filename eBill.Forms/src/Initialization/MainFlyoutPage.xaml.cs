/*
 * Drives the menu page's named visual states from a MainFlyoutViewModel. Each time the binding
 * context changes, the page drops every earlier subscription and subscribes again to the new view
 * model's observables and to its commands' CanExecuteChanged events. Each value or event is mapped
 * to a state name that GoTo applies to the page. Observable values are moved onto the UI thread
 * before being applied. Several states are set by more than one source, so whichever source
 * reports last decides the state.
 */
using eBill.Models;
using eBill.ViewModels.Initialization;
using RaltaTix.Functional;
using System;
using System.Reactive.Disposables;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Initialization
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainFlyoutPage : FlyoutPage
    {
        /// <summary>
        /// Holds every subscription and event detachment for the current view model. It is
        /// replaced, not reused, on each context change.
        /// </summary>
        private CompositeDisposable subscriptions = new CompositeDisposable();

        public MainFlyoutPage()
        {
            InitializeComponent();
            // Set once here, so the same item template serves every view model the page later
            // receives.
            BindableLayout.SetItemTemplate(CustomMenu, CreateAdditionalMenuItemTemplate());
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Disposing first stops the old view model's observables and command handlers from
            // driving states. A disposed CompositeDisposable disposes anything added later at
            // once, so a fresh one is needed.
            subscriptions.Dispose();
            subscriptions = new CompositeDisposable();

            // For a null or other context, no subscriptions are made and the states stay as they
            // were last set.
            if (!(BindingContext is MainFlyoutViewModel vm))
                return;

            // Values not listed change nothing. Only Active touches UnauthorizedButton, and no
            // branch makes it visible again.
            Observe(vm.AccountStatus, status =>
            {
                switch (status)
                {
                    case AccountState.Active:
                        UnauthorizedButton.IsVisible = false;
                        GoTo("ActiveAccount");
                        break;
                    case AccountState.AmountDue:
                    case AccountState.PastDueAccount:
                        GoTo("EnablePayments");
                        break;
                    case AccountState.AccountClosed:
                    case AccountState.AccountClosedAmountDue:
                        GoTo("AccountClosed");
                        break;
                    case AccountState.InvalidState:
                    case AccountState.InternalOnly:
                        GoTo("InvalidAccount");
                        break;
                    case AccountState.Suspend:
                        GoTo("Suspend");
                        break;
                    case AccountState.Unauthorized:
                        GoTo("Unauthorized");
                        break;
                }
            });

            // IsPrepaid is subscribed again further down. Each subscription runs on its own.
            Observe(vm.IsPrepaid, prepaid => GoTo(prepaid ? "Prepaid" : "NotPrepaid"));

            // Applies the matching state at once and again whenever CanExecuteChanged fires.
            ObserveCommand(vm.ShowBillPayCommand, "MakeAPaymentMenuEnabled", "MakeAPaymentMenuDisabled");

            // A payment of 0 or -5 selects SufficientPayment, and 12.50 selects
            // MakeAPaymentIfPastDue. A later PaymentDueDate value can override this.
            Observe(vm.CurrentPayment, payment => GoTo(payment <= 0 ? "SufficientPayment" : "MakeAPaymentIfPastDue"));

            Observe(vm.PaymentDueDate, dueDate =>
            {
                // When the date has passed and payment is above 0, the page is told to pay. A
                // passed date with a payment of 0 or less changes nothing, because the CurrentPayment
                // rule has already set that state. A future date always selects SufficientPayment,
                // even while money is owed. This only runs when PaymentDueDate emits. It is not
                // checked again as time passes.
                if (dueDate < DateTime.Now && vm.CurrentPayment.Value > 0)
                    GoTo("MakeAPaymentIfPastDue");
                else if (dueDate >= DateTime.Now)
                    GoTo("SufficientPayment");
            });

            ObserveCommand(vm.ShowDashboardCommand, "DashboardMenuEnabled", "DashboardMenuDisabled");

            ObserveCommand(vm.ViewPrepaidManagementCommand, "PrepaidManagementMenuEnabled", "PrepaidManagementMenuDisabled");

            // UsageManagementMenuEnabled is also set by ViewUsageCommand just below. If IsPrepaid
            // delivers a value during Subscribe, the command's first check runs after it and wins.
            Observe(vm.IsPrepaid, prepaid => GoTo(prepaid ? "HideUsageManagementMenu" : "UsageManagementMenuEnabled"));

            ObserveCommand(vm.ViewUsageCommand, "UsageManagementMenuEnabled", "UsageManagementMenuDisabled");

            ObserveCommand(vm.ViewInvoicesCommand, "InvoicesMenuEnabled", "InvoicesMenuDisabled");

            ObserveCommand(vm.ViewDirectoryCommand, "DirectoryMenuEnabled", "DirectoryMenuDisabled");

            // An enabled value selects DirectoryMenuEnabled even while the command's last check
            // chose the disabled state. The same pairing holds for deposits, routers, trouble
            // tickets, notices, invoice preferences and contacts.
            Observe(vm.DirectoryEnabled, enabled => GoTo(enabled ? "DirectoryMenuEnabled" : "HideDirectoryMenu"));

            ObserveCommand(vm.ViewDepositsCommand, "DepositsMenuEnabled", "DepositsMenuDisabled");

            Observe(vm.HasDeposits, hasDeposits => GoTo(hasDeposits ? "DepositsMenuEnabled" : "HideDepositsMenu"));

            ObserveCommand(vm.ViewPaymentHistoryCommand, "PaymentHistoryMenuEnabled", "PaymentHistoryMenuDisabled");

            ObserveCommand(vm.ViewMyRouterCommand, "MyRouterMenuEnabled", "MyRouterMenuDisabled");

            Observe(vm.RoutersEnabled, enabled => GoTo(enabled ? "MyRouterMenuEnabled" : "HideMyRouterMenu"));

            ObserveCommand(vm.ViewTroubleTicketsCommand, "TroubleTicketsMenuEnabled", "TroubleTicketsMenuDisabled");

            Observe(vm.TroubleEnabled, enabled => GoTo(enabled ? "TroubleTicketsMenuEnabled" : "HideTroubleTicketsMenu"));

            ObserveCommand(vm.ViewNoticesCommand, "NoticesMenuEnabled", "NoticesMenuDisabled");

            Observe(vm.NoticesEnabled, enabled => GoTo(enabled ? "NoticesMenuEnabled" : "HideNoticesMenu"));

            Observe(vm.AdditionalMenuOptions, options =>
            {
                // Only a value equal to Lst<CustomMenuOption>.Empty clears the layout's children.
                // Any other list leaves them untouched here.
                if (Equals(options, Lst<CustomMenuOption>.Empty))
                    CustomMenu.Children.Clear();
            });

            ObserveCommand(vm.ViewInvoicePreferencesCommand, "InvoicePreferencesMenuEnabled", "InvoicePreferencesMenuDisabled");

            Observe(vm.InvoicePreferencesEnabled, enabled => GoTo(enabled ? "InvoicePreferencesMenuEnabled" : "HideInvoicePreferencesMenu"));

            ObserveCommand(vm.ViewManageAutoPayCommand, "ManageAutoPayMenuEnabled", "ManageAutoPayMenuDisabled");

            ObserveCommand(vm.ViewEditContactInformationCommand, "ContactInformationMenuEnabled", "ContactInformationMenuDisabled");

            Observe(vm.ContactsEnabled, enabled => GoTo(enabled ? "ContactInformationMenuEnabled" : "HideManageContactsMenu"));

            ObserveCommand(vm.ViewPasswordAndSecurityQuestionCommand, "PasswordMenuEnabled", "PasswordMenuDisabled");

            ObserveCommand(vm.ViewEditEmailAndUsernameCommand, "EmailAndUsernameMenuEnabled", "EmailAndUsernameMenuDisabled");

            ObserveCommand(vm.ViewApplicationSettingsCommand, "ApplicationSettingsMenuEnabled", "ApplicationSettingsMenuDisabled");
        }

        /// <summary>
        /// A null source is skipped. Each subscription joins the current set, so the next context
        /// change ends it.
        /// </summary>
        private void Observe<T>(IObservable<T> source, Action<T> onChange)
        {
            if (source == null)
                return;

            // The store's state can change on a worker thread; the visual states change on the UI thread.
            subscriptions.Add(source.Subscribe(value =>
            {
                // Off the UI thread the callback is queued and runs later, not before Subscribe's
                // caller continues.
                if (Xamarin.Forms.Device.IsInvokeRequired)
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => onChange(value));
                else
                    onChange(value);
            }));
        }

        /// <summary>
        /// A null command is skipped and neither of its states is applied.
        /// </summary>
        private void ObserveCommand(ICommand command, string enabledState, string disabledState)
        {
            if (command == null)
                return;

            // CanExecute is asked with a null parameter. This handler runs on whichever thread
            // raises the event and is not marshalled the way Observe's values are.
            EventHandler handler = (sender, e) => GoTo(command.CanExecute(null) ? enabledState : disabledState);
            command.CanExecuteChanged += handler;
            // Detaches the handler when the set is disposed, so the command stops calling into
            // this page.
            subscriptions.Add(Disposable.Create(() => command.CanExecuteChanged -= handler));

            // CanExecuteChanged reports only changes, so the current state is applied here first.
            GoTo(command.CanExecute(null) ? enabledState : disabledState);
        }

        private void GoTo(string state)
        {
            // The states are looked up on the page itself. A name that none of its groups defines
            // changes nothing.
            VisualStateManager.GoToState(this, state);
        }
    }
}
