/*
 * Holds router management data: a manager flag, the device list, the selected device id, LAN
 * hosts, internet applications, separate load states for devices and LAN hosts, and progress flags
 * for saving and rebooting.
 */
using eBill.Models;
using static eBill.Models.MyRouterSettings;
using eBill.ViewModels.Base;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class RouterState
    {
        public bool IsRouterManager { get; }
        public Lst<Device> Devices { get; }
        /// <summary>
        /// A long id, 0 in the default state; nothing here checks that it matches an entry in
        /// Devices.
        /// </summary>
        public long SelectedDevice { get; }
        public Lst<LANDeviceHost> LANHosts { get; }
        public Lst<InternetApplication> Applications { get; }
        public LoadState LoadingDevices { get;  }
        /// <summary>
        /// Tracked apart from LoadingDevices; the default state starts this at NoData while devices
        /// start at Loading.
        /// </summary>
        public LoadState LoadingLANHosts { get; }
        public bool SavingDevice { get; }
        public bool RebootingDevice { get; }

        public RouterState(
            bool isRouterManager,
            Lst<Device> devices,
            long selectedDevice,
            Lst<LANDeviceHost> lanHosts,
            Lst<InternetApplication> applications,
            LoadState loadingDevices,
            LoadState loadingLanHosts,
            bool savingDevice,
            bool rebootingDevice)
        {
            IsRouterManager = isRouterManager;
            Devices = devices;
            SelectedDevice = selectedDevice;
            LANHosts = lanHosts;
            Applications = applications;
            LoadingDevices = loadingDevices;
            LoadingLANHosts = loadingLanHosts;
            SavingDevice = savingDevice;
            RebootingDevice = rebootingDevice;
        }
    }
}
