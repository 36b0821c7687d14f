/*
 * Exposes the deposit part of the shared store to a view. Two read-only reactive properties follow
 * the loading flag and the deposit list in DepositState, and a command hands out LoadDeposits.Msg
 * to start a fetch. Both subscriptions are added to Disposables, so they stay tied to the view
 * model's lifetime.
 */
using System.Reactive;
using System.Reactive.Linq;
using eBill.ViewModels.Base;
using eBill.Models;
using eBill.ViewModels.DirectorySearch;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.Deposits
{
    public class DepositsViewModel : BaseReduxVM
    {
        public IReadOnlyReactiveProperty<bool> IsLoadingDeposits { get; }

        public IReadOnlyReactiveProperty<Lst<DepositDetail>> Deposits { get; }
        
        public ReactiveCommand RefreshDepositsCommand { get; }

        public DepositsViewModel(
            IStore<AppState> store) : base(store, CustomMessageLocation.Deposits)
        {
            IsLoadingDeposits = Store
                .Project(i => i.DepositState.IsLoadingDeposits)
                .ToReadOnlyReactiveProperty(false)
                .AddTo(Disposables);

            // Holds default(Lst<DepositDetail>) until the projection delivers the list from
            // DepositState.
            Deposits = Store
                .Project(i => i.DepositState.Deposits)
                .ToReadOnlyReactiveProperty(default(Lst<DepositDetail>))
                .AddTo(this.Disposables);

            // The factory gives CreateCommand a new LoadDeposits.Msg, which is the message that
            // LoadDeposits' handlers react to.
            RefreshDepositsCommand = this.CreateCommand(()=>new LoadDeposits.Msg());


        }


    }
}
