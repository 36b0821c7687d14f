/*
 * Carries a new DHCP reservation from the add screen. Handling it replaces the state's navigation
 * messages with a single pop of the app root. The handler never reads the reservation; subscribers
 * to the store's message stream pick it up instead.
 */
using eBill.Models;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.MyRouter.DHCPReservations
{

    public static class AddNewReservation
    {

        public class Msg : IMsg
        {
            public DHCPReservation Reservation { get; }

            public Msg(DHCPReservation reservation)
            {
                Reservation = reservation;
            }
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(p => p.NavMsgs,
                    List<INavMsg>(
                        new PopMsg(current.AppConfigurationState.AppRoot))
                );
            }
        }

    }

}
