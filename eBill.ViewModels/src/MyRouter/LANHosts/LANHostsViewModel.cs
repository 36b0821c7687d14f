/*
 * Exposes the selected router's LAN hosts and their loading state from the Redux store, and offers
 * a command that asks the store to reload hosts for the currently selected device.
 */
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;

namespace eBill.ViewModels.MyRouter.LANHosts
{
    public class LANHostsViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<Lst<LANDeviceHost>> DeviceHosts { get; }
        public ReadOnlyReactiveProperty<LoadState> State { get; }
        public ReactiveCommand LoadLANHostsCommand { get; }

        public LANHostsViewModel(IStore<AppState> store) : base(store)
        {
            // Read when the command runs, not at construction, so a reload targets whichever
            // device is selected then; it stays 0 until the store emits.
            var deviceID = Store.Project(s => s.RouterState.SelectedDevice).ToReadOnlyReactivePropertySlim(0L)
                .AddTo(Disposables);

            DeviceHosts = Store.Project(s => s.RouterState.LANHosts).ToReadOnlyReactiveProperty(default(Lst<LANDeviceHost>))
                .AddTo(Disposables);

            State = Store.Project(s => s.RouterState.LoadingLANHosts)
                .ToReadOnlyReactiveProperty(LoadState.Loading)
                .AddTo(Disposables);
            // Disabled while hosts are loading, including the Loading start value, so a second
            // reload cannot be issued while one is in flight.
            LoadLANHostsCommand = this.CreateCommand<AppState>(
                () => new LoadLANHosts.Msg(deviceID.Value),
                State.Select(loading => loading != LoadState.Loading));
        }
    }
}
