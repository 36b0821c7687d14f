/*
 * Shows the selected router device's port forwards as an editable list and saves them back through
 * a SaveDevice message. The list is rebuilt from the store whenever the matched device or the
 * application list changes. Deletions change only the local list, and additions arrive as
 * AddPortForward messages from the add page, picked up from the store's message stream.
 * SaveCommand sends every remaining mapping at once, and every command is disabled unless the load
 * state is Loaded.
 */
using eBill.Models;
using static eBill.Models.MyRouterSettings;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Linq;
using System.Reactive.Linq;
using static Reactive.Bindings.Extensions.UIDispatcherObservableExtensions;
using static System.ObservableExtensions;

namespace eBill.ViewModels.MyRouter.PortForwarding
{
    public class PortForwardViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<LoadState> State { get; }

        public ReadOnlyReactiveProperty<Lst<InternetApplication>> Applications { get; }

        public IReadOnlyReactiveProperty<Utilities.EditableList<PortWrapper>> PortForwards => _PortForwards;

        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        private ReactiveProperty<Utilities.EditableList<PortWrapper>> _PortForwards { get; }

        public ReactiveCommand SaveCommand { get; }

        public ReactiveCommand AddNewForwardCommand { get; }

        public ReactiveCommand<PortWrapper> DeleteItemCommand { get; }

        public PortForwardViewModel(IStore<AppState> store) : base(store)
        {
            // FirstOrDefault yields null when no device matches, and such emissions are skipped
            // so the selectors below only see a matched device.
            var deviceObs = Store.Project(i => i.RouterState.SelectedDevice)
                 .CombineLatest(Store.Project(i => i.RouterState.Devices),
                                (selected, devices) => devices.FirstOrDefault(d => d.DeviceID == selected))
                 .Where(d => d != null);

            var deviceId = deviceObs.Select(d => d.DeviceID)
                                    .ToReadOnlyReactivePropertySlim();


            // While a save is in progress the state is SecondaryLoading, otherwise it mirrors
            // LoadingDevices; before either emits it reads Loading.
            State = Store.Project(i => i.RouterState.SavingDevice)
                         .CombineLatest(Store.Project(i => i.RouterState.LoadingDevices),
                                        (saving, loading) => saving ? LoadState.SecondaryLoading : loading)
                         .ToReadOnlyReactiveProperty(LoadState.Loading)
                         .AddTo(Disposables);

            Applications = Store.Project(i => i.RouterState.Applications)
                                .ToReadOnlyReactiveProperty()
                                .AddTo(Disposables);

            // Each device or application-list emission builds a new list of wrappers and disposes
            // the previous one, so unsaved local edits are discarded when the store pushes a new
            // device.
            _PortForwards = deviceObs.CombineLatest(Applications, (device, apps) => new Utilities.EditableList<PortWrapper>(device.PortMappings.Select(x => new PortWrapper(x, Applications, true))))
                                     .DisposePreviousValue()
                                     .ToReactiveProperty()
                                     .AddTo(Disposables);

            // Follows the HasChanges stream of each list this property holds.
            HasChanges = _PortForwards.SelectMany(i => i.HasChanges)
                                      .ToReadOnlyReactiveProperty()
                                      .AddTo(Disposables);

            AddNewForwardCommand = this.CreateCommand(() => new ShowAddPortForward.Msg(),
                                                      State.Select(state => state == LoadState.Loaded));

            // Removes the wrapper from the current list only; nothing goes to the store until
            // SaveCommand runs. The command starts enabled and then follows whether State is
            // Loaded.
            DeleteItemCommand = State.Select(state => state == LoadState.Loaded)
                                     .ToReactiveCommand<PortWrapper>(true)
                                     .WithSubscribe(wrapper => _PortForwards.Value.Remove(wrapper))
                                     .AddTo(Disposables);

            // Can execute only when the list has no errors, State is Loaded and there are changes;
            // for example, during a save State is SecondaryLoading, so a second save cannot start.
            SaveCommand = this.CreateCommand(() =>
            {
                var deviceId_ = deviceId.Value;
                // Maps every wrapper still in the list, so the message carries all current
                // mappings, not only the edited ones.
                var ports = PortForwards.Value.Items.Map(item => item.ToPortMapping());

                var msg = new SaveDevice.Msg(deviceId_, portForwards: ports);

                return msg;
            }, _PortForwards.SelectMany(i => i.HasErrors)
                            .CombineLatest(State,
                                           HasChanges,
                                           (errored, state, changed) => !errored && state == LoadState.Loaded && changed));

            // AddPortForward's handler only pops navigation, so this subscription is what puts the
            // new mapping into the list. It runs on the UI dispatcher and adds to whichever list
            // is current at that moment.
            Store.Msgs
                 .OfType<AddPortForward.Msg>()
                 .ObserveOnUIDispatcher()
                 .Subscribe(msg => PortForwards.Value.Add(new PortWrapper(msg.Mapping, Applications, true)))
                 .AddTo(Disposables);
        }
    }
}
