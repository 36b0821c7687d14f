/*
 * Presents the reservations of the router device selected in the store as an editable list, and
 * turns edits into a save message. The selected device is looked up by ID among the store's
 * devices, and each new lookup result rebuilds the wrapper list, dropping unsaved edits. New items
 * arrive as AddNewReservation.Msg from the pushed add screen and are appended. Deletes remove
 * items from the current list directly. Save sends the device ID with every item's reservation.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.DHCPReservations
{
    public class DHCPReservationsViewModel : BaseReduxVM
    {
        private ReactiveProperty<Utilities.EditableList<DHCPReservationWrapper>> _Reservations { get; }
        public IReadOnlyReactiveProperty<Utilities.EditableList<DHCPReservationWrapper>> Reservations
            => _Reservations;

        public ReadOnlyReactiveProperty<LoadState> State { get; }

        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        public ReactiveCommand AddNewItemCommand { get; }

        public ReactiveCommand<DHCPReservationWrapper> DeleteItemCommand { get; }

        public ReactiveCommand SaveCommand { get; }

        public DHCPReservationsViewModel(
            IStore<AppState> store
        ) : base(store)
        {
            var selectedDevice = Store.Project(i => i.RouterState.SelectedDevice)
                .CombineLatest(Store.Project(i => i.RouterState.Devices), (selected, devices) =>
                    devices.FirstOrDefault(d => d.DeviceID == selected)).ToReadOnlyReactiveProperty().AddTo(Disposables);

            // Skips a missing device, so the save step keeps the ID of the last device that was
            // found.
            var deviceId = selectedDevice.Where(d => d != null).Select(d => d.DeviceID).ToReadOnlyReactivePropertySlim().AddTo(Disposables);

            // Saving takes priority over loading: while a save runs the state is SecondaryLoading,
            // otherwise it is whatever LoadingDevices holds. Loading is the value until both
            // streams have emitted.
            State = Store.Project(i => i.RouterState.SavingDevice)
                .CombineLatest(Store.Project(i => i.RouterState.LoadingDevices),
                    (saving, loading) => saving ? LoadState.SecondaryLoading : loading)
                .ToReadOnlyReactiveProperty(LoadState.Loading)
                .AddTo(Disposables);

            // A null device yields an empty list rather than a null list.
            _Reservations = selectedDevice.Select(i =>
                    new Utilities.EditableList<DHCPReservationWrapper>(
                        i?.DHCPReservations.Select(d => new DHCPReservationWrapper(d))
                        ?? Enumerable.Empty<DHCPReservationWrapper>()))
                .ToReactiveProperty()
                .AddTo(Disposables);

            // Flattens the change flag of each emitted list into one stream.
            HasChanges = Reservations.SelectMany(i => i.HasChanges).ToReadOnlyReactiveProperty().AddTo(Disposables);

            AddNewItemCommand = this.CreateCommand(NavigationMsgs.GetPush<AddReservationViewModel>,
                State.Select(state => state == LoadState.Loaded));

            // Removal is allowed only when the state is Loaded, and it edits the current list in
            // place.
            DeleteItemCommand = Observable.Select(State, state => state == LoadState.Loaded)
                .ToReactiveCommand<DHCPReservationWrapper>()
                .WithSubscribe(reservation => { _Reservations.Value.Remove(reservation); }).AddTo(Disposables);

            // Enabled only when the current list has no errors, the state is Loaded and there are
            // changes. For example, an unchanged valid list stays disabled while Loaded.
            SaveCommand = this.CreateCommand(() =>
                    {
                        var id = deviceId.Value;
                        // Select is deferred, so the wrappers are read whenever this sequence is
                        // enumerated.
                        var reservations = Reservations.Value.Items.Select(r => r.ToReservation());

                        return new SaveDevice.Msg(id, reservations: reservations);
                    }
                    , Reservations.Select(list => list?.HasErrors.Select(e => e))
                            .SelectMany(errors => errors)
                            .CombineLatest(State, HasChanges,
                                (errored, loading, hasChanges) => !errored && loading == LoadState.Loaded && hasChanges));

            // Appends the reservation sent from the add screen. Observing on the UI dispatcher
            // keeps the list change on the UI thread.
            Store.Msgs.OfType<AddNewReservation.Msg>().ObserveOnUIDispatcher().Subscribe(msg =>
            {
                Reservations.Value.Add(new DHCPReservationWrapper(msg.Reservation));
            }).AddTo(Disposables);

        }
    }
}
