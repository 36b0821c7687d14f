/*
 * Builds the payment-method screen's bindable state from the Redux store and turns user actions
 * into dispatched messages. Store projections feed PaymentOptions, which is a name-sorted list of
 * bank and card wrappers, along with the two permission flags and Status. Status gates the load,
 * add and remove commands, while the update command is gated only by AllowCreditCardUpdates.
 * Removal asks for confirmation and only then dispatches RemovePaymentMethod.Msg, whose handlers
 * set and clear the removing flag that Status reads. Every property is added to Disposables, so
 * its store subscription is tied to the view model's disposal.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using eBill.ViewModels.Utilities;

namespace eBill.ViewModels.Payments
{
    public class ManagePaymentMethodsViewModel : BaseReduxVM
    {
        #region -- Public Properties --

        public ReadOnlyReactiveProperty<bool> CanDeleteAutopayMethod { get; }
        public ReadOnlyReactiveProperty<bool> AllowCreditCardUpdates { get; }
        public ReadOnlyReactiveProperty<PaymentViewModelStatus> Status { get; }
        public ReadOnlyReactiveProperty<Lst<PaymentWrapper>?> PaymentOptions { get; }

        #endregion

        #region -- Commands --

        public ReactiveCommand LoadPaymentMethodsCommand { get; }

        public ReactiveCommand<PaymentWrapper> RemovePaymentMethodCommand { get; }

        public ReactiveCommand<PaymentWrapper> UpdatePaymentMethodCommand { get; }

        public ReactiveCommand BeginCreatePaymentMethodCommand { get; }
        #endregion

        public ManagePaymentMethodsViewModel(IDisplayMessages alerter, IStore<AppState> store)
            : base(store, CustomMessageLocation.PaymentManagement)
        {
            CanDeleteAutopayMethod = Store.Project(i => i.PaymentMethodsState.AllowDeletingAutopayMethod)
                .ToReadOnlyReactiveProperty(mode: Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged | Reactive.Bindings.ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(Disposables);
            AllowCreditCardUpdates = Store.Project(i => i.PaymentMethodsState.AllowCreditCardUpdates)
                .ToReadOnlyReactiveProperty(mode: Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged | Reactive.Bindings.ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(Disposables);
            // A null PaymentMethods state maps to null rather than to an empty list. Otherwise
            // bank accounts and cards are included only when their Allow flag is set, then ordered
            // by Name. For example, a card "Visa **** 9999" and a bank account "Checking ****
            // 1234" come out bank first, because "C" sorts before "V".
            PaymentOptions = Store.Project(i => i.PaymentMethodsState.PaymentMethods)
                .Select(method =>
                {
                    if (method == null)
                        return default(Lst<PaymentWrapper>?);

                    var allMethods = new List<PaymentWrapper>();

                    if (method.AllowBankAccounts)
                        allMethods.AddRange(method.BankAccounts.Select(b => new PaymentWrapper(b)));

                    if (method.AllowCreditCards)
                        allMethods.AddRange(method.CreditCards.Select(c => new PaymentWrapper(c)));

                    return allMethods.OrderBy(w => w.Name).Freeze();
                })
                .ToReadOnlyReactiveProperty(mode: Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged | Reactive.Bindings.ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(Disposables);
            // Loading gives LoadingData and Errored gives LoadingError. Any other load state gives
            // RemovingPaymentMethod while a removal is in flight, and Loaded otherwise. The
            // options value is not read, but as a CombineLatest input it holds back every status
            // until PaymentOptions has produced a value; until then the initial LoadingData
            // applies.
            Status = PaymentOptions.CombineLatest(Store.Project(i => i.PaymentMethodsState.LoadingPaymentMethods),
                                                  Store.Project(i => i.PaymentMethodsState.RemovingPaymentMethod),
                                                  (options, loadState, removingPayment) =>
                                                  {
                                                      switch (loadState)
                                                      {
                                                          case LoadState.Loading:
                                                              return PaymentViewModelStatus.LoadingData;
                                                          case LoadState.Errored:
                                                              return PaymentViewModelStatus.LoadingError;
                                                          default:
                                                              return removingPayment ? PaymentViewModelStatus.RemovingPaymentMethod : PaymentViewModelStatus.Loaded;
                                                      }
                                                  }).ToReadOnlyReactiveProperty(PaymentViewModelStatus.LoadingData, Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged | Reactive.Bindings.ReactivePropertyMode.RaiseLatestValueOnSubscribe).AddTo(Disposables);

            // True only for Loaded and LoadingError, so loading and removing both disable the
            // gated commands, while an error still lets the user retry the load or add a method.
            var notLoadingAndHasData = Status.Select(s => s == PaymentViewModelStatus.Loaded || s == PaymentViewModelStatus.LoadingError);

            LoadPaymentMethodsCommand = this.CreateCommand(() => new LoadPaymentMethods.Msg(), notLoadingAndHasData);

            BeginCreatePaymentMethodCommand = this.CreateCommand(() => new ShowAddPaymentMethod.Msg(), notLoadingAndHasData);

            RemovePaymentMethodCommand = this.CreateCommand<PaymentWrapper>(async (wrapper) =>
            {
                // An autopay-enrolled method is refused up front when the state forbids deleting
                // it; the alert takes the place of the confirmation and nothing is dispatched.
                if (wrapper.IsForAutoPay && !CanDeleteAutopayMethod.Value)
                {
                    await alerter.Alert("This payment method cannot be removed as it is enrolled in automatic payments.", "Delete Failed");
                    return;
                }

                // The removal is dispatched only if the user confirms, and the prompt adds an Auto
                // Pay warning when the method is enrolled. Both ID and Type are passed because the
                // request picks the bank or card endpoint from Type.
                if (await alerter.Query($"Are you sure you want to delete {wrapper.Name}?{(wrapper.IsForAutoPay ? " This payment method is currently used for Auto Pay." : string.Empty)}", "Remove Payment Method", "Delete", "Keep"))
                    Store.Dispatch(new RemovePaymentMethod.Msg(wrapper.ID, wrapper.Type));
            }, notLoadingAndHasData);

            // Gated by AllowCreditCardUpdates alone, not by Status, so it stays enabled during
            // loading or removal whenever updates are allowed.
            UpdatePaymentMethodCommand = this.CreateCommand<PaymentWrapper>((wrapper) =>
            {
                Store.Dispatch(new ShowUpdateCreditCard.Msg(wrapper.ID));
            }, AllowCreditCardUpdates);
        }

    }
}
