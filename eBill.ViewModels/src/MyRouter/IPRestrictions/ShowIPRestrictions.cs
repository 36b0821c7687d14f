/*
 * Selects a router device and opens its IP restrictions list. The handler stores the message's
 * device ID as the selected device, then sets the navigation messages to a push of
 * IPRestrictionsViewModel onto the app root.
 */
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Redux;
using RaltaTix.Functional;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.IPRestrictions
{

    public static class ShowIPRestrictions
    {

        public class Msg : IMsg
        {
            public long DeviceID { get; }

            public Msg(long deviceID)
            {
                DeviceID = deviceID;
            }
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Both changes go into the same returned state, so the selection is present
                // together with the push.
                return current.With(p => p.RouterState.SelectedDevice, msg.DeviceID)
                    .With(p => p.NavMsgs,
                        List<INavMsg>(
                            new PushMsg(current.AppConfigurationState.AppRoot, typeof(IPRestrictionsViewModel)))
                    );
            }
        }

    }

}
