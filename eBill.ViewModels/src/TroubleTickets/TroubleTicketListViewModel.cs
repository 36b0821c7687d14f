/*
 * Feeds the trouble-ticket list screen. It shows the stored tickets newest first, exposes the
 * store's loading flag, and offers a command that dispatches a reload.
 */
using System.Linq;
using System.Reactive.Linq;
using RaltaTix.Functional;
using IS.Redux.Navigation;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using static RaltaTix.Redux.StoreExtensions;
using RaltaTix.Redux;

namespace eBill.ViewModels.TroubleTickets
{
    public class TroubleTicketListViewModel : BaseReduxVM
    {
        public IReadOnlyReactiveProperty<bool> IsLoadingTroubleTickets { get; }

        public IReadOnlyReactiveProperty<Lst<TroubleTicket>> TroubleTickets { get; }

        public ReactiveCommand RefreshTroubleTicketsCommand { get; }

        public TroubleTicketListViewModel(IStore<AppState> store)
            : base(store)
        {
            IsLoadingTroubleTickets = Store.Project(i => i.TroubleTicketState.IsLoadingTroubleTickets)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Every change to the stored ticket list is sorted by ReportedDate, descending, and
            // frozen into a new Lst. The view therefore sees the newest report first, whatever
            // order the store holds.
            TroubleTickets = Store.Project(i => i.TroubleTicketState.TroubleTickets)
                .Select(
                    i => i.OrderByDescending(
                            troubleTicket => troubleTicket.ReportedDate
                        )
                        .Freeze()
                )
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Only dispatches the load message; the loading flag and the list above update when
            // the store's state changes.
            RefreshTroubleTicketsCommand = this.CreateCommand(() => new LoadTroubleTickets.Msg());
        }
    }
}
