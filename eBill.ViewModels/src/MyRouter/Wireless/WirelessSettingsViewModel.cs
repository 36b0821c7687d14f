/*
 * Shows the selected router device's wireless networks as an editable list and saves them through
 * a SaveDevice message. The list is rebuilt whenever the matched device changes. Saving is allowed
 * only when edits exist, none of them have errors and the router state is Loaded.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using MediatR;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Linq;
using static Reactive.Bindings.Extensions.InverseObservableExtensions;
using static Reactive.Bindings.Extensions.UIDispatcherObservableExtensions;
using static Reactive.Bindings.ReadOnlyReactivePropertySlim;
using static System.Reactive.Linq.Observable;

namespace eBill.ViewModels.MyRouter.Wireless
{
    public class WirelessSettingsViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<Utilities.EditableList<NetworkWrapper>> Networks { get; }

        public ReadOnlyReactiveProperty<LoadState> State { get; }

        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        public ReactiveCommand SaveNetworksCommand { get; }

        public WirelessSettingsViewModel(IStore<AppState> store) : base(store)
        {
            // The selected device is matched against the device list each time either changes;
            // FirstOrDefault yields null when no device matches, and such emissions are skipped
            // so the selectors below only see a matched device.
            var deviceObs = Store.Project(i => i.RouterState.SelectedDevice)
                 .CombineLatest(Store.Project(i => i.RouterState.Devices),
                                (selected, devices) => devices.FirstOrDefault(d => d.DeviceID == selected))
                 .Where(d => d != null);

            // Held as a property so SaveNetworksCommand can read the latest matched device id
            // synchronously when it runs.
            var deviceId = deviceObs.Select(d => d.DeviceID)
                                    .ToReadOnlyReactivePropertySlim();

            // A new list of network wrappers is built for each device emission;
            // DisposePreviousValue disposes the old list, so unsaved edits are dropped when the
            // store updates the device.
            Networks = deviceObs.Select(d =>
            {
                var obs = new Utilities.EditableList<NetworkWrapper>(d.WirelessNetworks.Select(n => new NetworkWrapper(n)));

                // Each list is also registered with the view model's disposables, so the last one
                // is released when the view model is disposed.
                obs.AddTo(Disposables);

                return obs;
            }).DisposePreviousValue()
              .ToReadOnlyReactiveProperty()
              .AddTo(Disposables);

            // SavingDevice takes priority: while saving the state is SecondaryLoading, otherwise
            // it is the LoadingDevices value, starting from Loading.
            State = Store.Project(i => i.RouterState.SavingDevice)
                         .CombineLatest(Store.Project(i => i.RouterState.LoadingDevices),
                                        (saving, loading) => saving ? LoadState.SecondaryLoading : loading)
                         .ToReadOnlyReactiveProperty(LoadState.Loading)
                         .AddTo(Disposables);


            HasChanges = Networks.SelectMany(n => n.HasChanges)
                                 .ToReadOnlyReactiveProperty()
                                 .AddTo(Disposables);

            // Sends the device id with every current network converted back to a model. The
            // predicate needs all three of changed, no errors and Loaded, so an edit that fails
            // validation keeps the command disabled.
            SaveNetworksCommand = this.CreateCommand<AppState>(() =>
            {
                var deviceId_ = deviceId.Value;
                var network = Networks.Value.Items.Map(i => i.ToWirelessNetwork());
                var msg = new SaveDevice.Msg(deviceId: deviceId_,
                                             networks: network);

                return msg;
            }, Networks.SelectMany(n => n.HasErrors)
                       .CombineLatest(State,
                                      HasChanges,
                                      (errored, loading, changed) => changed && !errored && loading == LoadState.Loaded));
        }
    }
}
