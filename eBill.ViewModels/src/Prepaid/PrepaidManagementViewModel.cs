/*
 * Presents prepaid payment options and auto-renew setup by projecting AppState slices into
 * reactive properties and commands. Options come from PrepaidState.PaymentMethods, auto-renew
 * services from the plans, and Status from two loading flags, which gates every command. Commands
 * dispatch store messages. Payment-change messages trigger LoadPrepaidPaymentMethods so the
 * projections refresh, and every subscription is added to Disposables.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.Models;
using MediatR;
using eBill.Models.Account;
using static eBill.ViewModels.Extensions.EnumExtensions;
using static System.Reactive.Linq.Observable;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using eBill.ViewModels.Payments;
using RaltaTix.Functional.Validation;
using static eBill.ViewModels.Extensions.DateTimeExtensions;

namespace eBill.ViewModels.Prepaid
{
    public class PrepaidManagementViewModel : BaseReduxVM
    {
        public IReadOnlyReactiveProperty<LoadState> Status { get; }

        private IReadOnlyReactiveProperty<Lst<int>> AutoRenewServices { get; }
        public IReadOnlyReactiveProperty<PaymentWrapper> CurrentPaymentMethod { get; }

        public PickerProperty<PaymentWrapper> PaymentOptions { get; }

        public ReactiveCommand LoadPaymentInfoCommand { get; }
        public ReactiveCommand ManagePaymentMethodsCommand { get; }
        public ReactiveCommand BeginAutoRenewCommand { get; }

        public PrepaidManagementViewModel(IDisplayMessages alerter, IStore<AppState> store) : base(store)
        {
            // Builds the picker list. A null PaymentMethods gives an empty list; otherwise it
            // holds bank accounts if allowed plus unexpired cards if allowed, sorted by Name.
            // Example: one account "Checking" and cards "Visa" (expired) and "Amex" give [Amex,
            // Checking].
            PaymentOptions =
                PickerProperty.From(
                    Store
                    .Project(i => i.PrepaidState.PaymentMethods)
                    .Select(method => method == null ? Lst<PaymentWrapper>.Empty : ((Func<Lst<PaymentWrapper>>)(() =>
                    {
                        var list = new System.Collections.Generic.List<PaymentWrapper>();
                        if (method.AllowBankAccounts) { list.AddRange(method.BankAccounts.Select(b => new PaymentWrapper(b))); }
                        if (method.AllowCreditCards) { list.AddRange(method.CreditCards.Where(cc => !cc.ExpireDate.IsExpired()).Select(cc => new PaymentWrapper(cc))); }
                        return list.OrderBy(w => w.Name).Freeze();
                    }))()))
                .WithInitialSelection(wrappers => wrappers.FirstOrDefault(i => i.IsForAutoPay),
                    true)
                .AssureItemInSource((wrapper, other) => wrapper.ID == other.ID)
                .SetValidateNotifyError((item, source) =>
                {
                    // The checks run in order: an empty list is reported before a missing
                    // selection, and a missing selection before an expired card. Returning null
                    // means the selection is valid.
                    if(!source.Any()) { return "No payment options available."; }
                    if (item == null) { return "Must select a payment type"; }
                    if(item.ExpirationDate.IsExpired()) { return "Card is expired. Select another payment method."; }
                    return null;
                })
                .AddTo(Disposables);

            // Holds the service IDs of plans marked SelectedForAutoRenew; they are sent as the
            // service list of BeginAutoRenewSession.
            AutoRenewServices = 
                Store
                .Project(i => i.PrepaidState.Plans)
                .Select(i =>
                {
                    var autoRenewList = i.Where(x => x.SelectedForAutoRenew);
                    return autoRenewList.Select(x => x.ServiceID).Freeze();
                })
                .ToReadOnlyReactivePropertySlim()
                .AddTo(Disposables);

            // SettingUpAutoRenew overrides the load state with SecondaryLoading. Until both
            // projections have emitted, CombineLatest yields nothing and Status stays Loading.
            Status =
                Store
                .Project(i => i.PrepaidState.LoadingPaymentMethods)
                .CombineLatest(
                    Store.Project(i => i.PrepaidState.SettingUpAutoRenew),
                    (loadState, settingUp) => settingUp ? LoadState.SecondaryLoading : loadState)
                .ToReadOnlyReactiveProperty(LoadState.Loading)
                .AddTo(Disposables);

            // Holds the option currently used for auto-pay, or null when none is flagged.
            CurrentPaymentMethod = 
                PaymentOptions
                .Source
                .Select(i => i.FirstOrDefault(x => x.IsForAutoPay))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // False during Loading or SecondaryLoading, including the initial value, so every
            // command starts disabled.
            var canAct =
                Status.Select(status => status != LoadState.Loading && status != LoadState.SecondaryLoading);

            LoadPaymentInfoCommand = this.CreateCommand(() => new LoadPrepaidPaymentMethods.Msg(), canAct);

            // Payment methods are loaded before the management screen is shown, in dispatch order.
            ManagePaymentMethodsCommand =
                this.CreateCommand(
                    () =>
                    {
                        Store.Dispatch(new LoadPaymentMethods.Msg());
                        Store.Dispatch(new ShowPayMethodManagement.Msg());
                    },
                    canAct
                );

            // Enabled only when not loading, an option is selected and its ID differs from the
            // current auto-pay option; with no current option, any selection qualifies. Example:
            // with current ID 7, selecting 7 disables the command and selecting 9 enables it.
            BeginAutoRenewCommand =
                this.CreateCommand(
                    () =>
                    {
                        // A bank type passes the ID as the second argument and a card type as the
                        // first, with the other left null.
                        var type = PaymentOptions.SelectedItem.Value.Type;
                        var id = PaymentOptions.SelectedItem.Value.ID;
                        Store.Dispatch(
                            type.IsBankEnum()
                                ? new BeginAutoRenewSession.Msg(null, id, AutoRenewServices.Value)
                                : new BeginAutoRenewSession.Msg(id, null, AutoRenewServices.Value)
                            );
                    },
                    canAct.CombineLatest(
                        PaymentOptions.SelectedItem,
                        CurrentPaymentMethod,
                        (notLoading, selectedMethod, currentMethod) => notLoading && selectedMethod != null && selectedMethod.ID != currentMethod?.ID)
                );

            // After a payment submission succeeds, filtered through ForRoot with this view model's
            // type, the user is notified and payment methods reload so CurrentPaymentMethod shows
            // the new choice.
            Store
                .Msgs
                .OfType<SubmitPayment.Succeeded.Msg>()
                .ForRoot(Store, typeof(PrepaidManagementViewModel))
                .Subscribe(_ =>
                {
                    alerter.Notify("Auto Renew method changed.", NotificationState.Success,6);
                    Store.Dispatch(new LoadPrepaidPaymentMethods.Msg());
                })
                .AddTo(Disposables);

            // Removing a payment method or finishing an add, such as the EndAddPaymentMethod that
            // Succeeded.RxHandler emits, also reloads the prepaid payment methods.
            var paymentUpdateMsgs = new[] {typeof(RemovePaymentMethod.Succeeded.Msg), typeof(EndAddPaymentMethod.Msg)};
            Store
                .MsgsOfTypes(paymentUpdateMsgs)
                .ForRoot(Store, typeof(PrepaidManagementViewModel))
                .Subscribe(_ => Store.Dispatch(new LoadPrepaidPaymentMethods.Msg()))
                .AddTo(Disposables);
        }


    }
}
