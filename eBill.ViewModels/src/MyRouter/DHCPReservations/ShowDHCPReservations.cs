/*
 * Opens the DHCP reservations page for one router device: the reducer records the selected device
 * ID and queues a push navigation to DHCPReservationsViewModel on the app root.
 */
using eBill.Models;
using eBill.ViewModels;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using System.Collections.Generic;

namespace eBill.ViewModels.MyRouter.DHCPReservations
{
    public static class ShowDHCPReservations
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
            /// <summary>
            /// NavMsgs is replaced by a new one-element list rather than appended to, so any
            /// navigation messages already queued in the state are dropped.
            /// </summary>
            public AppState Handle(AppState current, Msg msg)
                =>current.With(i=>i.RouterState.SelectedDevice, msg.DeviceID)
                         .With(i=>i.NavMsgs, Prelude.List<INavMsg>(new PushMsg(current.AppConfigurationState.AppRoot, typeof(DHCPReservationsViewModel), true)));
        }
    }
}
