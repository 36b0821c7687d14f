/*
 * Backs the router screen: it projects RouterState from the store into bindable properties and
 * exposes commands that dispatch messages. A combined load state feeds a picker of devices. The
 * picker's selected device drives a set of permission flags, and most commands can run only when
 * that state is Loaded. Commands that act on a device read the picker's current selection and
 * dispatch messages carrying its DeviceID.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.MyRouter.IPRestrictions;
using eBill.ViewModels.MyRouter.LANHosts;
using eBill.ViewModels.MyRouter.LANSettings;
using eBill.ViewModels.MyRouter.Wireless;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Linq;
using eBill.ViewModels.MyRouter.DHCPReservations;
using eBill.ViewModels.MyRouter.PortForwarding;

namespace eBill.ViewModels.MyRouter
{
	public class MyRouterViewModel : BaseReduxVM
	{
		public PickerProperty<Device> Routers { get; }
		public ReadOnlyReactiveProperty<LoadState> LoadingDevices { get; }

		public ReadOnlyReactiveProperty<bool> AllowWirelessConfiguration { get; }
		public ReadOnlyReactiveProperty<bool> AllowLANHostViewing { get; }
		public ReadOnlyReactiveProperty<bool> AllowIPRestrictions { get; }
		public ReadOnlyReactiveProperty<bool> AllowLANModification { get; }
		public ReadOnlyReactiveProperty<bool> AllowPortForwarding { get; }
		public ReadOnlyReactiveProperty<bool> AllowDHCPReservations { get; }

		public ReactiveCommand LoadDevicesCommand { get; }
		public ReactiveCommand RebootDeviceCommand { get; }
		public ReactiveCommand ViewWirelessSettingsCommand { get; }
		public ReactiveCommand ViewLANHostsCommand { get; }
		public ReactiveCommand ViewLANSettingsCommand { get; }
		public ReactiveCommand ViewIPRestrictionsCommand { get; }
		public ReactiveCommand ViewDHCPReservationsCommand { get; }
		public ReactiveCommand ViewPortForwardingCommand { get; }

		public MyRouterViewModel(IDisplayMessages alerter, IStore<AppState> store) : base(store, CustomMessageLocation.MyRouter)
		{
			// Rebooting overrides the load state: while RebootingDevice is true the value is
			// SecondaryLoading, whatever LoadingDevices holds. It starts as Loading until the
			// store first emits.
			LoadingDevices = Store
				.Project(i => i.RouterState.LoadingDevices)
				.CombineLatest(Store.Project(i => i.RouterState.RebootingDevice), (loading, rebooting) => rebooting ? LoadState.SecondaryLoading : loading)
				.ToReadOnlyReactiveProperty(LoadState.Loading)
				.AddTo(Disposables);

			// Builds the picker from the stored device list and a flag that is true only while the
			// combined state is Loaded.
			Routers = Store
				.Project(i => i.RouterState.Devices)
				.From(LoadingDevices.Select(state => state == LoadState.Loaded))
				.AssureItemInSource()
				.AlwaysHasSelectedItem()
				.AddTo(Disposables);
				
			// Each Allow flag reads one permission from the selected device and falls back to
			// false when nothing is selected.
			AllowWirelessConfiguration = Routers
				.SelectedItem
				.Select(i => i?.AllowAccessToWirelessSettings ?? false)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			AllowLANHostViewing = Routers
				.SelectedItem
				.Select(i => i?.AllowAccessToLANHosts ?? false)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			AllowIPRestrictions = Routers
				.SelectedItem
				.Select(i => i?.AllowAccessToIPRestriction ?? false)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// Access to LAN settings is not enough on its own: at least one of the six LAN fields
			// must also be visible. For example, AllowAccessToLANSettings true with all six
			// visibility flags false gives false. A null selection gives false, because each `==
			// true` test fails.
			AllowLANModification = Routers
				.SelectedItem
				.Select(i => i?.AllowAccessToLANSettings ?? false)
				.CombineLatest(Routers.SelectedItem, (allowed, selected)
					=> allowed
						&& (selected?.LANSettings.IsDHCPServerEnableVisible == true
							|| selected?.LANSettings.IsStartingDHCPAddressVisible == true
							|| selected?.LANSettings.IsEndingDHCPAddressVisible == true
							|| selected?.LANSettings.IsDNSServersVisible == true
							|| selected?.LANSettings.IsRouterIPAddressVisible == true
							|| selected?.LANSettings.IsSubnetMaskVisible == true))
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			AllowPortForwarding = Routers
				.SelectedItem
				.Select(i => i?.AllowAccessToPortForwards ?? false)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			AllowDHCPReservations = Routers
				.SelectedItem
				.Select(i => i?.AllowAccessToDHCPReservations ?? false)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// Blocked only during SecondaryLoading, so a fresh load cannot start while a reboot is
			// running.
			LoadDevicesCommand = this.CreateCommand(() => new LoadDevices.Msg(),
				LoadingDevices.Select(i => i != LoadState.SecondaryLoading));

			// The selection is checked before asking, so no dialog appears without a device. It is
			// read again after the answer, so the dispatched ID is that of the device selected
			// when the user confirms. Nothing is sent if the user cancels or the selection has
			// become null.
			RebootDeviceCommand = this.CreateCommand(async () =>
			{
				var router = Routers.SelectedItem.Value;
				if (router == null)
					return;

				var confirmed = await alerter
					.Query("Are you sure you would like to reboot " + router.DisplayName + "?", "Confirm Reboot", "Reboot", "Cancel");

				var current = Routers.SelectedItem.Value;
				if (confirmed && current != null)
					Store.Dispatch(new RebootDevice.Msg(current.DeviceID));
			}, LoadingDevices.Select(i => i != LoadState.SecondaryLoading));

			// This command and the other View commands below can run only in the Loaded state.
			// They read DeviceID straight from the current selection.
			ViewWirelessSettingsCommand = this.CreateCommand(() => new ShowWirelessSettings.Msg(Routers.SelectedItem.Value.DeviceID), LoadingDevices.Select(state => state == LoadState.Loaded));

			// Unlike the other View commands, this one has no can-execute condition and instead
			// returns early when nothing is selected. It dispatches the host load before the show
			// message, both for the same device ID.
			ViewLANHostsCommand = this.CreateCommand(() =>
			{
				var selected = Routers.SelectedItem.Value;
				if (selected == null)
					return;

				Store.Dispatch(new LoadLANHosts.Msg(selected.DeviceID));
				Store.Dispatch(new ShowLANHosts.Msg(selected.DeviceID));
			});

			ViewLANSettingsCommand = this.CreateCommand(() => new ShowLANSettings.Msg(Routers.SelectedItem.Value.DeviceID), LoadingDevices.Select(state => state == LoadState.Loaded));
			ViewIPRestrictionsCommand = this.CreateCommand(() => new ShowIPRestrictions.Msg(Routers.SelectedItem.Value.DeviceID), LoadingDevices.Select(state => state == LoadState.Loaded));
			ViewDHCPReservationsCommand = this.CreateCommand(() => new ShowDHCPReservations.Msg(Routers.SelectedItem.Value.DeviceID), LoadingDevices.Select(state => state == LoadState.Loaded));
			ViewPortForwardingCommand = this.CreateCommand(() => new ShowPortForwarding.Msg(Routers.SelectedItem.Value.DeviceID), LoadingDevices.Select(state => state == LoadState.Loaded));
		}
	}
}
