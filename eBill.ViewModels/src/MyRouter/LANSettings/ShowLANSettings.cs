/*
 * Handles the request to open the LAN settings screen for one router: the handler records the
 * device id as the selected device and queues navigation to LANSettingsViewModel.
 */
using RaltaTix.Redux;
using IS.Redux.Navigation;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;

namespace eBill.ViewModels.MyRouter.LANSettings
{
    public static class ShowLANSettings
    {
        public class Msg : IMsg
        {

            public long DeviceID { get; }

            public Msg(long deviceID)
            {
                DeviceID = deviceID;
            }
        }

        public class Handler :
            IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Both changes land in one new state, so the pushed view model's SelectedDevice
                // projection already sees the chosen id; NavMsgs is replaced by a one-item list,
                // not appended to.
                return current.With(i => i.RouterState.SelectedDevice, msg.DeviceID)
                    .With(i => i.NavMsgs,
                        List<INavMsg>(new PushMsg(current.AppConfigurationState.AppRoot, typeof(LANSettingsViewModel), true)));
            }
        }
    }
}
