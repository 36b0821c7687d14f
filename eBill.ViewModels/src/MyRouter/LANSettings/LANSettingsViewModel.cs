/*
 * Edits the selected router's LAN and DHCP settings. Each field starts from the matching device in
 * the store and is validated only while that device marks the field visible. The device lookup
 * feeds the visibility flags and the initial field values. Those feed the per-field validators,
 * the change tracker and the combined error state, which, together with the save and load state,
 * gate the save command. Saving builds one message that carries only the LAN settings, with the
 * other device sections left at their default values.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.LANSettings
{
    public class LANSettingsViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<bool> HasChanges { get; }
        public ReadOnlyReactiveProperty<bool> EnableDHCPVisible { get; }
        public ReadOnlyReactiveProperty<bool> StartingDHCPVisible { get; }
        public ReadOnlyReactiveProperty<bool> EndingDHCPVisible { get; }
        public ReadOnlyReactiveProperty<bool> RouterIPVisible { get; }
        public ReadOnlyReactiveProperty<bool> DNSServerVisible { get; }
        public ReadOnlyReactiveProperty<bool> SubnetMaskVisible { get; }
        public ReadOnlyReactiveProperty<LoadState> State { get; }
        /// <summary>
        /// The TracerProperty fields hold the user's edits; SaveCommand reads each one back through
        /// Data.Value.
        /// </summary>
        public TracerProperty<bool> EnableDHCP { get; }
        public TracerProperty<string> StartingDHCPAddress { get; }
        public TracerProperty<string> EndingDHCPAddress { get; }
        public TracerProperty<string> RouterIPAddress { get; }
        public TracerProperty<string> DNSServer { get; }
        public TracerProperty<string> SubnetMask { get; }
        public ReactiveCommand SaveCommand { get; }


        public LANSettingsViewModel(IStore<AppState> store) : base(store)
        {
            // The device is looked up again whenever either the device list or the selected id
            // changes; while no device carries the selected id, as after a failed reload, the
            // last device is kept.
            var device = Observable.CombineLatest(
                    Store.Project(s => s.RouterState.Devices),
                    Store.Project(s => s.RouterState.SelectedDevice),
                    (devices, id) => devices.FirstOrDefault(d => d.DeviceID == id))
                .Where(d => d != null)
                .ToReadOnlyReactivePropertySlim((Device)null);

            // Each visibility flag follows the device's LANSettings, and the matching address
            // validator below reads it, so a hidden field never reports an error.
            EnableDHCPVisible = device
                .Select(i => i.LANSettings.IsDHCPServerEnableVisible)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            StartingDHCPVisible = device
                .Select(i => i.LANSettings.IsStartingDHCPAddressVisible)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            EndingDHCPVisible = device
                .Select(i => i.LANSettings.IsEndingDHCPAddressVisible)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            RouterIPVisible = device
                .Select(i => i.LANSettings.IsRouterIPAddressVisible)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            DNSServerVisible = device
                .Select(i => i.LANSettings.IsDNSServersVisible)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            SubnetMaskVisible = device
                .Select(i => i.LANSettings.IsSubnetMaskVisible)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Saving wins over loading: while SavingDevice is true the state is SecondaryLoading
            // whatever LoadingDevices holds; otherwise it is the device-loading state unchanged.
            State = Observable.CombineLatest(
                    Store.Project(s => s.RouterState.SavingDevice),
                    Store.Project(s => s.RouterState.LoadingDevices),
                    (saving, loading) => saving ? LoadState.SecondaryLoading : loading)
                .ToReadOnlyReactiveProperty(LoadState.Loading)
                .AddTo(Disposables);

            EnableDHCP = device
                .Select(i => i.LANSettings.DHCPEnabled)
                .ToTracerProperty()
                .AddTo(Disposables);

            // The validator pairs each new address with the latest visibility flag and returns
            // null (valid) when the field is hidden or the text passes IsIpAddress; otherwise it
            // returns the message shown to the user.
            StartingDHCPAddress = device
                .Select(i => i.LANSettings.StartingDHCPAddress)
                .ToTracerProperty()
                .SetValidateNotifyError(observable => observable
                    .WithLatestFrom(StartingDHCPVisible, (address, isVisible) =>
                        !isVisible || FormattingAndValidation.IsIpAddress(address) 
                            ? null
                            : "Must have an IP Address of the format 123.4.56.789"))
                .AddTo(Disposables);

            EndingDHCPAddress = device
                .Select(i => i.LANSettings.EndingDHCPAddress)
                .ToTracerProperty()
                .SetValidateNotifyError(observable => observable
                    .WithLatestFrom(EndingDHCPVisible, (address, isVisible) =>
                        !isVisible || FormattingAndValidation.IsIpAddress(address) 
                            ? null
                            : "Must have an IP Address of the format 123.4.56.789"))
                .AddTo(Disposables);

            RouterIPAddress = device
                .Select(i => i.LANSettings.RouterIPAddress)
                .ToTracerProperty()
                .SetValidateNotifyError(observable => observable
                    .WithLatestFrom(RouterIPVisible, (address, isVisible) =>
                        !isVisible || FormattingAndValidation.IsIpAddress(address) 
                            ? null
                            : "Must have an IP Address of the format 123.4.56.789"))
                .AddTo(Disposables);

            DNSServer = device
                .Select(i => i.LANSettings.DNSServer)
                .ToTracerProperty()
                .SetValidateNotifyError(observable => observable
                    .WithLatestFrom(DNSServerVisible, (address, isVisible) =>
                        !isVisible
                            ? null
                            : string.IsNullOrEmpty(address)
                                ? "Must be a comma separated list of IPs, with no spaces."
                                : address.Split(',').Any(
                                    server => !FormattingAndValidation.IsIpAddress(server))
                                    ? "Must be a comma separated list of IPs, with no spaces."
                                    : null))
                .AddTo(Disposables);

            // Uses the same single-address rule as the DHCP range and router address fields.
            SubnetMask = device
                .Select(i => i.LANSettings.SubnetMask)
                .ToTracerProperty()
                .SetValidateNotifyError(observable => observable
                    .WithLatestFrom(SubnetMaskVisible, (address, isVisible) =>
                        !isVisible || FormattingAndValidation.IsIpAddress(address)
                            ? null
                            : "Must have an IP Address of the format 123.4.56.789"))
                .AddTo(Disposables);

            // Built by TracerProperty.CombineChanges over all six edited fields, and required to
            // be true by the save command.
            HasChanges = TracerProperty.CombineChanges(
                    StartingDHCPAddress,
                    EndingDHCPAddress,
                    RouterIPAddress,
                    SubnetMask,
                    DNSServer,
                    EnableDHCP)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Save is enabled only when none of the six fields reports an error, State is Loaded
            // (neither saving nor loading) and HasChanges is true. Because CombineLatest waits for
            // all three sources, the command stays disabled until each has produced a value.
            SaveCommand = this.CreateCommand<AppState>(
                () =>
                {
                    // The device and the field values are read when Save runs, so the message
                    // carries what the user sees at that moment.
                    var deviceID = device.Value.DeviceID;
                    var settings = new eBill.Models.LANSettings
                    {
                        DHCPEnabled = EnableDHCP.Data.Value,
                        StartingDHCPAddress = StartingDHCPAddress.Data.Value,
                        EndingDHCPAddress = EndingDHCPAddress.Data.Value,
                        DNSServer = DNSServer.Data.Value,
                        RouterIPAddress = RouterIPAddress.Data.Value,
                        SubnetMask = SubnetMask.Data.Value
                    };
                    // Only the LAN settings are filled in; the IP restriction, wireless network,
                    // port mapping and DHCP reservation lists are passed as their default values.
                    return new SaveDevice.Msg(deviceID, default(Lst<IPAccessRestriction>), default(Lst<WirelessNetwork>), settings,
                        default(Lst<PortMapping>), default(Lst<DHCPReservation>));
                }, 
                StartingDHCPAddress.CombineErrors(EndingDHCPAddress, EnableDHCP, DNSServer, SubnetMask, RouterIPAddress)
                    .CombineLatest(State, HasChanges, (hasError, state, changed) => !hasError && state == LoadState.Loaded && changed));
        }
    }
}
