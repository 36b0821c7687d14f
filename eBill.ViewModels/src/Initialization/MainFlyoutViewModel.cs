/*
 * Builds the data and actions behind the app's main side menu. Slices of the store's login,
 * payment, company, router and user state become read-only reactive properties for the view to
 * bind to, and menu taps become store dispatches. Every subscription is added to Disposables so it
 * is released with the view model. AllowAddAccount feeds Accounts, and Accounts feeds
 * AccountStatus and SelectedAccount, so these must stay assigned in this order in the constructor.
 * Most navigation commands send a SetDetail message naming the target view model type, often
 * paired with a load message, and SetAccount handles a pick from the account list.
 */
using System;
using System.Reactive.Linq;
using System.Linq;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.ViewModels.Login;
using eBill.ViewModels.Payments;
using eBill.ViewModels.PaymentHistory;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Settings;
using eBill.ViewModels.Utilities;
using eBill.ViewModels.AccountOverview;
using eBill.ViewModels.AccountRegistration;
using eBill.ViewModels.Contacts;
using eBill.ViewModels.Invoices;
using eBill.ViewModels.Notices;
using eBill.ViewModels.AutoPay;
using eBill.ViewModels.Deposits;
using eBill.ViewModels.Dashboard;
using eBill.ViewModels.DirectorySearch;
using eBill.ViewModels.MyRouter;
using eBill.ViewModels.TroubleTickets;
using eBill.ViewModels.Security;
using eBill.ViewModels.Usage;
using System.ComponentModel;
using eBill.ViewModels.Prepaid;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.Initialization
{
    public class MainFlyoutViewModel : BaseReduxVM
    {
        /// <summary>
        /// Sentinel entry appended to the account list when registration is allowed. SetAccount
        /// recognises it by reference, not by value, so another AvailableAccount with AccountID -1
        /// would be sent to ChangeAccount as an ordinary account.
        /// </summary>
        public static AvailableAccount AddNewAccount { get; } = new AvailableAccount {
            AccountName = "Add Account",
            AccountID = -1
        };

        #region Bindable Properties

        public ReadOnlyReactiveProperty<bool> AllowAddAccount { get; }
        public ReadOnlyReactiveProperty<decimal> CurrentPayment { get; }
        public ReadOnlyReactiveProperty<DateTime> PaymentDueDate { get; }
        public ReadOnlyReactiveProperty<AccountState> AccountStatus { get; }
        public ReadOnlyReactiveProperty<Lst<AvailableAccount>> Accounts { get; }
        public ReadOnlyReactiveProperty<AvailableAccount> SelectedAccount { get; }
        public ReadOnlyReactiveProperty<bool> IsLoadingAccountData { get; }

        /// <summary>
        /// The Slim flags below, together with NoticesEnabled and InvoicePreferencesEnabled, are
        /// passed as the second argument to CreateCommand for their matching menu commands.
        /// </summary>
        public ReadOnlyReactivePropertySlim<int> CurrentAccount { get; }
        public ReadOnlyReactivePropertySlim<bool> TroubleEnabled { get; }
        public ReadOnlyReactivePropertySlim<bool> DirectoryEnabled { get; }
        public ReadOnlyReactivePropertySlim<bool> HasDeposits { get; }
        public ReadOnlyReactivePropertySlim<bool> ContactsEnabled { get; }
        public ReadOnlyReactivePropertySlim<bool> RoutersEnabled { get; }
        public IReadOnlyReactiveProperty<bool> NoticesEnabled { get; }
        public IReadOnlyReactiveProperty<bool> InvoicePreferencesEnabled { get; }
        public IReadOnlyReactiveProperty<bool> IsPrepaid { get; }

        public IReadOnlyReactiveProperty<Lst<CustomMenuOption>> AdditionalMenuOptions { get; }
        #endregion

        #region Commands

        public ReactiveCommand LoadAccountDataCommand { get; }
        public ReactiveCommand ShowDashboardCommand { get; }
        public ReactiveCommand ShowBillPayCommand { get; }
        public ReactiveCommand ViewPrepaidManagementCommand { get; }
        public ReactiveCommand ViewUsageCommand { get; }
        public ReactiveCommand ViewInvoicesCommand { get; }
        public ReactiveCommand ViewDirectoryCommand { get; }
        public ReactiveCommand ViewPaymentHistoryCommand { get; }
        public ReactiveCommand ViewMyRouterCommand { get; }
        public ReactiveCommand ViewTroubleTicketsCommand { get; }
        public ReactiveCommand ViewInvoicePreferencesCommand { get; }
        public ReactiveCommand ViewManageAutoPayCommand { get; }
        public ReactiveCommand ViewEditContactInformationCommand { get; }
        public ReactiveCommand ViewPasswordAndSecurityQuestionCommand { get; }
        public ReactiveCommand ViewEditEmailAndUsernameCommand { get; }
        public ReactiveCommand ViewApplicationSettingsCommand { get; }
        public ReactiveCommand ViewDepositsCommand { get; }
        public ReactiveCommand ViewNoticesCommand { get; }
        public ReactiveCommand SignOutCommand { get; }
        public ReactiveCommand<CustomMenuOption> AdditionalMenuItemCommand { get; }
        #endregion


        public MainFlyoutViewModel(IStore<AppState> store) : base(store)
        {
            // True when either invoice or phone registration is allowed. CombineLatest emits
            // nothing until both projections have produced a value, and then it emits again
            // whenever either one changes.
            AllowAddAccount = 
                Store.Project(i => i.LoginState.AllowsInvoiceRegistration)
                    .CombineLatest(
                        Store.Project(i => i.LoginState.AllowsPhoneRegistration),
                        (invoice, phone) => invoice || phone)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);
            
            CurrentPayment =
                Store
                    .Project(i => i.PaymentState.RemainingDue)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            PaymentDueDate =
                Store
                    .Project(i => i.PaymentState.PaymentDueDate)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            TroubleEnabled = 
                Store
                    .Project(i => i.CompanyInfoState.TroubleEnabled)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            DirectoryEnabled = 
                Store
                    .Project(i => i.CompanyInfoState.DirectoryEnabled)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            ContactsEnabled = 
                Store
                    .Project(i => i.CompanyInfoState.ContactsEnabled)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            RoutersEnabled =
                Store
                    .Project(i => i.RouterState.IsRouterManager)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            // Notices are enabled only when the company notice list has at least one entry, so an
            // empty list turns the menu item off.
            NoticesEnabled = 
                Store
                    .Project(i => i.CompanyInfoState.Notices)
                    .Select(n => n.Count > 0)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            InvoicePreferencesEnabled =
                Store.Project(i => i.UserInfoState.CanManageInvoicePreferences)
                    .CombineLatest(Store.Project(i => i.CompanyInfoState.InvoicePreferences),
                        (canManage, settings) => {
                            // Gives true when at least two of the three invoice options are
                            // allowed. With paper-and-web allowed, one single-channel option is
                            // enough: paper-only true and web-only false gives true. Without
                            // paper-and-web, both single options are needed: paper-only true and
                            // web-only false gives false.
                            var canSetPreferences = settings.AllowPaperAndWebInvoicePreference
                                ? settings.AllowPaperOnlyInvoicePreference || settings.AllowWebOnlyInvoicePreference
                                : settings.AllowPaperOnlyInvoicePreference && settings.AllowWebOnlyInvoicePreference;
                            return canManage && canSetPreferences;
                        })
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            IsPrepaid =
                Store
                    .Project(i => i.UserInfoState.IsPrepaid)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            HasDeposits =
                Store
                    .Project(i => i.UserInfoState.HasDeposits)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            CurrentAccount =
                Store
                    .Project(i => i.UserInfoState.CurrentAccountId)
                    .ToReadOnlyReactivePropertySlim()
                    .AddTo(Disposables);

            // Mode RaiseLatestValueOnSubscribe replays the current list to each new subscriber.
            // AccountStatus and SelectedAccount both combine with this property, so each of them
            // gets a value as soon as it subscribes.
            Accounts = 
                Store
                    .Project(i => i.UserInfoState.AvailableAccounts)
                    .CombineLatest(
                        AllowAddAccount,
                        (accounts, allowAdd) => {
                            // An empty list is returned unchanged, so the Add Account entry never
                            // appears on its own. This also keeps the count at zero, which
                            // AccountStatus reports as Errored.
                            if (accounts.Count == 0)
                                return accounts;
                            
                            // Sorted by name and frozen back into an immutable list. The sentinel
                            // is added after sorting, so it always sits last: "Zeta", "Alpha" with
                            // allowAdd true becomes "Alpha", "Zeta", "Add Account".
                            var sorted = accounts.OrderBy(acc => acc.AccountName).Freeze();

                            return allowAdd ? sorted.Add(AddNewAccount) : sorted;
                        })
                    .ToReadOnlyReactiveProperty(default(Lst<AvailableAccount>), ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                    .AddTo(Disposables);

            AccountStatus =
                Store
                    .Project(i => i.UserInfoState.AccountDataLoadState)
                    .CombineLatest(
                        Accounts,
                        (accountDataLoadState, accounts) => {
                            // Loading wins over everything else. Once loading ends, a non-empty
                            // list means Ready; otherwise the state is Errored. Errored is also
                            // the initial value, and updates are delivered on the UI dispatcher.
                            if (accountDataLoadState == LoadState.Loading)
                                return AccountState.Loading;

                            if (accounts.Count > 0)
                                return AccountState.Ready;

                            return AccountState.Errored;
                        })
                    .ObserveOnUIDispatcher()
                    .ToReadOnlyReactiveProperty(AccountState.Errored)
                    .AddTo(Disposables);

            // Combining with Accounts repeats the lookup whenever the list changes, even if the id
            // stays the same. The selector reads Accounts.Value, not the combined value. The
            // result is null when the list is empty or when no entry has the current id.
            SelectedAccount =
                CurrentAccount
                    .CombineLatest(Accounts, (id, b) => id)
                    .Select(id => Accounts.Value.Count == 0 ? null : Accounts.Value.FirstOrDefault(acc => acc.AccountID == id))
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            // The same load-state projection that disables LoadAccountDataCommand, exposed as a
            // flag for the view.
            IsLoadingAccountData =
                Store.Project(i => i.UserInfoState.AccountDataLoadState)
                    .Select(i => i == LoadState.Loading)
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            // Custom menu entries are shown in ascending DisplayIndex order, independent of the
            // order the store holds them in.
            AdditionalMenuOptions =
                Store
                    .Project(i => i.CompanyInfoState.AdditionalMenuOptions)
                    .Select(lst => lst.OrderBy(x => x.DisplayIndex).Freeze())
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            // This command can execute only while account data is not loading, which stops a
            // second retrieve from being started during a load. It starts out executable because
            // of the true argument, before the projection emits.
            LoadAccountDataCommand = 
                Store
                    .Project(i => i.UserInfoState.AccountDataLoadState)
                    .Select(i => i != LoadState.Loading)
                    .ToReactiveCommand(true)
                    .WithSubscribe(() => Store.Dispatch(new RetrieveAccountInfo.Msg(false)))
                    .AddTo(Disposables);

            // The lambda returns the message instead of calling Store.Dispatch. The same applies
            // to the contacts, password, notices, settings and sign-out commands.
            ShowDashboardCommand = this.CreateCommand(() => new SetDetail.Msg(typeof(DashboardViewModel)));

            // The payment overview load is dispatched before navigating. MyRouter and Deposits do
            // the same, while the other commands navigate first and load second.
            ShowBillPayCommand = this.CreateCommand(() => {
                Store.Dispatch(new LoadPaymentOverview.Msg());

                Store.Dispatch(new SetDetail.Msg(typeof(BeginBillPayViewModel)));
            });

            ViewUsageCommand = this.CreateCommand(() => Store.Dispatch(new SetDetail.Msg(typeof(UsageViewModel))));

            ViewInvoicesCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(InvoicesViewModel)));
                Store.Dispatch(new LoadInvoices.Msg());
            });

            // Can execute only while DirectoryEnabled is true; opening it also starts loading the
            // city list for the search.
            ViewDirectoryCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(DirectorySearchViewModel)));
                Store.Dispatch(new LoadCities.Msg());
            }, DirectoryEnabled);

            ViewPaymentHistoryCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(PaymentHistoryViewModel)));
                Store.Dispatch(new LoadPaymentHistory.Msg());
            });

            ViewMyRouterCommand = this.CreateCommand(() => {
                Store.Dispatch(new eBill.ViewModels.MyRouter.LoadDevices.Msg());
                Store.Dispatch(new SetDetail.Msg(typeof(MyRouterViewModel)));
            });

            // Gated by TroubleEnabled; the services list is requested after the ticket screen is
            // set.
            ViewTroubleTicketsCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(SubmitTroubleTicketViewModel)));
                Store.Dispatch(new LoadServices.Msg());
            }, TroubleEnabled);

            // Gated by the two-of-three rule computed above. It sends the same RetrieveAccountInfo
            // message as LoadAccountDataCommand, but without that command's loading guard.
            ViewInvoicePreferencesCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(InvoicePreferencesViewModel)));
                Store.Dispatch(new RetrieveAccountInfo.Msg(false));
            }, InvoicePreferencesEnabled);

            ViewManageAutoPayCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(ManageAutoPayViewModel)));
                Store.Dispatch(new LoadAutoPayInfo.Msg());
            });

            ViewEditContactInformationCommand = this.CreateCommand(() => new SetDetail.Msg(typeof(ManageContactInfoViewModel)), ContactsEnabled);

            ViewPasswordAndSecurityQuestionCommand = this.CreateCommand(() => new SetDetail.Msg(typeof(PasswordAndSecurityViewModel)));

            // Reuses the account-info retrieve so the email and username screen gets current data.
            ViewEditEmailAndUsernameCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(ManageEmailsViewModel)));
                Store.Dispatch(new RetrieveAccountInfo.Msg(false));
            });

            // Only executable when the user has deposits; the deposit list is requested before the
            // screen is shown.
            ViewDepositsCommand = this.CreateCommand(() => {
                Store.Dispatch(new LoadDeposits.Msg());
                Store.Dispatch(new SetDetail.Msg(typeof(DepositsViewModel)));
            }, HasDeposits);

            ViewNoticesCommand = this.CreateCommand(() => new SetDetail.Msg(typeof(NoticesViewModel)), NoticesEnabled);

            ViewApplicationSettingsCommand = this.CreateCommand(() => new SetDetail.Msg(typeof(ApplicationSettingsViewModel)));

            // Unlike the gated commands, this one has no enable source here, although IsPrepaid is
            // exposed for the view.
            ViewPrepaidManagementCommand = this.CreateCommand(() => {
                Store.Dispatch(new SetDetail.Msg(typeof(PrepaidManagementViewModel)));
                Store.Dispatch(new LoadPrepaidPaymentMethods.Msg());
            });

            SignOutCommand = this.CreateCommand(() => new Logout.Msg());

            // The selected option is the command parameter, and its Link goes straight into
            // OpenWebsite.
            AdditionalMenuItemCommand =
                this.CreateCommand<CustomMenuOption>(option => Store.Dispatch(new OpenWebsite.Msg(option.Link)));
        }

        /// <summary>
        /// Called with an entry from Accounts. The sentinel opens account registration, and any
        /// other entry switches to that account by its AccountID.
        /// </summary>
        public void SetAccount(AvailableAccount account)
        {
            // The reference check only matches the static AddNewAccount instance that Accounts
            // appends.
            if(ReferenceEquals(account, AddNewAccount))
                Store.Dispatch(new ShowAccountRegistration.Msg()); 
            else
                Store.Dispatch(new ChangeAccount.Msg(account.AccountID));
        }
    }
}
