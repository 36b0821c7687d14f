/*
 * Builds the state for the auto-pay management screen by projecting parts of the store's
 * AutoPayState into read-only reactive properties and combining them. The chosen payment method
 * decides which draw days are offered. Those days, together with the current auto-pay day, set the
 * default date. A derived status gates every command, and each command either dispatches store
 * messages or prompts the user through the alerter. Store messages for a successful payment or a
 * changed payment method trigger a reload of auto-pay info. Every subscription is added to
 * Disposables so it ends with the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Base;
using Reactive.Bindings;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using eBill.ViewModels.Extensions;
using RaltaTix.Functional;
using eBill.ViewModels.Payments;
using IS.Redux.Navigation;
using System.Reactive.Disposables;
using eBill.Models;
using eBill.ViewModels.Utilities;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.AutoPay
{
    public class ManageAutoPayViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<bool> CanDisableAutopay { get; }
        public ReadOnlyReactiveProperty<bool> AutopayEnabled { get; }
        public ReadOnlyReactiveProperty<Lst<IntWrapper>> AvailablePaymentDates { get; }
        public ReactiveCommand BeginAutopayCommand { get; }
        public ReadOnlyReactiveProperty<int?> CurrentAutoPayDay { get; }
        public ReactiveCommand DisableAutoPayCommand { get; }
        public ReactiveCommand LoadPaymentInfoCommand { get; }
        public ReactiveCommand ManagePaymentMethodsCommand { get; }
        public PickerProperty<PaymentWrapper> PaymentOptions { get; }
        public ReactiveProperty<IntWrapper> SelectedPaymentDate { get; }
        public ReadOnlyReactiveProperty<AutoPayViewModelStatus> Status { get; }

        public ManageAutoPayViewModel(
            IDisplayMessages alerter,
            RaltaTix.Redux.IStore<AppState> store) : base(
                store: store,
                pageID: CustomMessageLocation.AutomaticPayments)
        {
            // Store alerts are wrapped for display and followed by the page's custom messages, and
            // the list is rebuilt whenever either source emits.
            Messages = Store.Project(i => i.AutoPayState.Messages).CombineLatest(
                _CustomMessages,
                (alerts, customMessages) => alerts
                    .Select(a => new Alerts.AlertWrapper(a))
                    .AddRange(customMessages))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // True only when payment methods are present, allow cancellation, and auto-pay is on;
            // a null payment-method set counts as not cancellable.
            CanDisableAutopay = Store.Project(i => i.AutoPayState.PaymentMethods)
                .CombineLatest(
                    Store.Project(i => i.AutoPayState.AutopayEnabled),
                    (canDisable, isEnabled) => (canDisable?.AllowAutopayCancellation ?? false) && isEnabled)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            AutopayEnabled = Store.Project(i => i.AutoPayState.AutopayEnabled)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PaymentOptions = PickerProperty.From(Store.Project(i => i.AutoPayState.PaymentMethods)
                .Select(method =>
                {
                    // Before payment methods arrive, the picker gets an empty source, which the
                    // validator below reports as "No payment options available."
                    if (method == null)
                    {
                        return Lst<PaymentWrapper>.Empty;
                    }

                    var options = new List<PaymentWrapper>();

                    if (method.AllowBankAccounts)
                    {
                        options.AddRange(
                            method.BankAccounts.Select(b => new PaymentWrapper(b)));
                    }

                    if (method.AllowCreditCards)
                    {
                        // Expired cards are dropped from the choices, while bank accounts are
                        // included without any date check.
                        options.AddRange(
                            method.CreditCards
                                .Where(cc => !cc.ExpireDate.IsExpired())
                                .Select(cc => new PaymentWrapper(cc)));
                    }

                    // Bank accounts and cards are sorted together by name, so the two kinds are
                    // interleaved rather than grouped.
                    return options.OrderBy(w => w.Name).Freeze();
                }))
                .AssureItemInSource((wrapper, other) => wrapper.ID == other.ID)
                .SetValidateNotifyError((item, source) =>
                    {
                        // The checks run in order, so an empty source is reported before a missing
                        // selection, and a missing selection before an expired one.
                        if (!source.Any())
                        {
                            return "No payment options available.";
                        }

                        if (item == null)
                        {
                            return "Must select a payment type";
                        }
                        else if (item.ExpirationDate.IsExpired())
                        {
                            return "Card is expired. Select another payment method.";
                        }

                        return null;
                    })
                .WithInitialSelection(wrappers => wrappers.FirstOrDefault(i => i.IsForAutoPay), true)
                .AddTo(Disposables);

            Status = Store.Project(i => i.AutoPayState.LoadingAutopayData)
                .CombineLatest(
                    Store.Project(i => i.AutoPayState.SettingUpAutopay),
                    Store.Project(i => i.AutoPayState.DisablingAutoPay),
                    (loadState, submitting, disabling) =>
                    {
                        // Loading and load errors take precedence over everything else. Once data
                        // is loaded, an in-progress setup outranks a disable, so submitting and
                        // disabling both true yields SettingAutoPay.
                        switch (loadState)
                        {
                            case LoadState.Loading:
                                return AutoPayViewModelStatus.LoadingData;
                            case LoadState.Errored:
                                return AutoPayViewModelStatus.LoadingError;
                            default:
                                return 
                                    submitting ? AutoPayViewModelStatus.SettingAutoPay :
                                    disabling ? AutoPayViewModelStatus.DisableAutoPay :
                                    AutoPayViewModelStatus.Loaded;
                        }
                    })
                .ToReadOnlyReactiveProperty(AutoPayViewModelStatus.LoadingData)
                .AddTo(Disposables);

            CurrentAutoPayDay = Store.Project(i => i.AutoPayState.CurrentAutopayDay)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            AvailablePaymentDates = 
                Store.Project(i => i.AutoPayState.AvailableCardDrawDays)
                .CombineLatest(
                    Store.Project(i => i.AutoPayState.AvailableBankDrawDays),
                    PaymentOptions.SelectedItem,
                    (cardDays, bankDays, selection) =>
                    {
                        // Card draw days are the default: they are offered when nothing is
                        // selected or the selection is not a bank type, and bank days only for a
                        // bank selection.
                        if (selection == null || !selection.Type.IsBankEnum())
                        {
                            return cardDays;
                        }
                        return bankDays;
                    })
                .Select(i => i.Select(v => new IntWrapper(v)))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Picks the current auto-pay day if it is offered, otherwise the first date. With
            // current day 15 and dates [1, 5, 15], 15 is chosen. With dates [1, 5], FirstOrDefault
            // yields null and validation reports "Must select a valid date."
            SelectedPaymentDate = CurrentAutoPayDay.CombineLatest(
                AvailablePaymentDates,
                (autopay, dates) =>
                    autopay.HasValue ?
                        dates.FirstOrDefault(d => d.Value == autopay) :
                        dates.FirstOrDefault())
                .ObserveOnUIDispatcher().ToReactiveProperty()
                .SetValidateNotifyError(selected =>
                    AvailablePaymentDates.Value.Contains(selected) ? null :
                        "Must select a valid date.").AddTo(Disposables);

            // Commands are disabled only while loading or disabling; a load error, a setup in
            // progress and the loaded state all count as loaded here.
            var loaded = Status.Select(s => s != AutoPayViewModelStatus.LoadingData && s != AutoPayViewModelStatus.DisableAutoPay);

            LoadPaymentInfoCommand = this.CreateCommand(
                () => new LoadAutoPayInfo.Msg(),
                loaded);

            BeginAutopayCommand = this.CreateCommand(
                async () =>
                {
                    var selection = PaymentOptions.SelectedItem.Value;

                    // Resubmitting the enrolled method with the same day shows a conflict alert
                    // and dispatches nothing.
                    if (selection.IsForAutoPay && (CurrentAutoPayDay.Value == SelectedPaymentDate.Value.Value))
                    {
                        await alerter.Alert("You are already enrolled in Auto Pay with this information.", "Conflict");
                        return;
                    }

                    var type = selection.Type;
                    var id = selection.ID;
                    // The message takes the day, then a card ID, then a bank ID, and only the slot
                    // matching the selection's type is filled.
                    Store.Dispatch(type.IsBankEnum() ?
                        new BeginAutoPaySession.Msg(SelectedPaymentDate.Value.Value, null, id) :
                        new BeginAutoPaySession.Msg(SelectedPaymentDate.Value.Value, id, null));
                },
                PaymentOptions.SelectedItem.CombineErrors(SelectedPaymentDate).CombineLatest(
                    loaded,
                    (hasErrors, notLoading) => !hasErrors && notLoading));

            DisableAutoPayCommand = this.CreateCommand(
                async () =>
                {
                    // Nothing is dispatched unless the user confirms the prompt.
                    var proceed = await alerter.Query("Are you sure you would like to turn off automatic payments?", "Remove Auto Pay", "Turn Off", "Cancel");

                    if (proceed)
                    {
                        Store.Dispatch(new DisableAutoPay.Msg());
                    }

                },
                loaded.CombineLatest(AutopayEnabled, CanDisableAutopay, (notLoading, enabled, canDisableCurrent) => notLoading && enabled && canDisableCurrent));

            ManagePaymentMethodsCommand = this.CreateCommand(
                () =>
                {
                    // A payment-method load is dispatched first, then the message that shows
                    // method management.
                    Store.Dispatch(new LoadPaymentMethods.Msg());
                    Store.Dispatch(new ShowPayMethodManagement.Msg());
                },
                loaded);

            // After a successful payment submission, passed through ForRoot for this view model
            // type, the user gets a success notice with a duration argument of 6 and auto-pay info
            // is reloaded.
            Store.Msgs.OfType<SubmitPayment.Succeeded.Msg>()
                .ForRoot(Store, typeof(ManageAutoPayViewModel))
                .Subscribe(_ =>
                {
                    alerter.Notify("Auto pay enabled.", NotificationState.Success, 6d);
                    Store.Dispatch(new LoadAutoPayInfo.Msg());
                }).AddTo(Disposables);

            // Removing, finishing adding, or updating a payment method can change the options and
            // draw days, so auto-pay info is reloaded.
            Store.MsgsOfTypes(
                typeof(RemovePaymentMethod.Succeeded.Msg),
                typeof(EndAddPaymentMethod.Msg),
                typeof(UpdateCreditCard.Msg))
                .ForRoot(Store, typeof(ManageAutoPayViewModel))
                .Subscribe(_ => Store.Dispatch(new LoadAutoPayInfo.Msg()))
                .AddTo(Disposables);
        }
    }
}
