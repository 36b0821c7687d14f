/*
 * Exposes payment history to the UI: it projects the loading flag and payment list from the store,
 * filters the list by a search text and offers a command that starts a reload.
 */
using System;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;


namespace eBill.ViewModels.PaymentHistory
{
    public class PaymentHistoryViewModel : BaseReduxVM
    {
        public PaymentHistoryViewModel(
            IStore<AppState> store
        ) : base(store, CustomMessageLocation.PaymentHistory)
        {
            IsLoadingPastPayments = Store
                .Project(i => i.PaymentHistoryState.IsLoadingPaymentHistory)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // SearchText starts as null, which the filter treats as an empty search that keeps
            // every payment.
            SearchText = new ReactiveProperty<string>().AddTo(Disposables);

            PastPayments =
                Store
                    .Project(i => i.PaymentHistoryState.PastPayments)
                    .CombineLatest(
                        SearchText,
                        (pastPayments, searchText) =>
                            pastPayments.Where(i =>
                                ($"{i.PaymentMethod} {(i.PaymentPending ? "Pending" : "")} " +
                                $"{i.PaymentAmount:C} {i.PaymentTransactionDate:MMMM d, yyyy}")
                                    .IndexOf(searchText ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0
                            )
                    )
                    .ToReadOnlyReactiveProperty()
                    .AddTo(Disposables);

            LoadPastPaymentsCommand =
                this.CreateCommand(() => new LoadPaymentHistory.Msg());
        }

        public IReadOnlyReactiveProperty<bool> IsLoadingPastPayments { get; }

        public ReactiveProperty<string> SearchText { get; }

        public IReadOnlyReactiveProperty<Lst<PastPayment>> PastPayments { get; }

        public ReactiveCommand LoadPastPaymentsCommand { get; }
    }
}
