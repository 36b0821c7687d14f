/*
 * Opens the wireless settings screen for a device in a single reducer step. The step stores the
 * device ID in RouterState.SelectedDevice and sets NavMsgs to one PushMsg for
 * WirelessSettingsViewModel at the app root.
 */
using System.Reactive.Linq;
using System.Reactive.Disposables;
using eBill.Models;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation.Navigation.Msgs;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.Wireless
{
    public static class ShowWirelessSettings
    {
        public class Msg : IMsg
        {
            public long DeviceID { get; }

            public Msg(long deviceID)
            {
                this.DeviceID = deviceID;
            }
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // NavMsgs is replaced by a new one-item list rather than appended to, and
                // SelectedDevice is set in the same new state that carries the push.
                return 
                    current
                        .With(i => i.RouterState.SelectedDevice, msg.DeviceID)
                        .With(i => i.NavMsgs, List<INavMsg>(new PushMsg(current.AppConfigurationState.AppRoot, typeof(WirelessSettingsViewModel), true)));
            }
        }
    
    }
}
