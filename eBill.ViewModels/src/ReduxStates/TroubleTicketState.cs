/*
 * Holds the trouble ticket list and a service list, each with its own loading flag, plus a flag
 * for a ticket being submitted.
 */
using eBill.Models;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class TroubleTicketState
    {
        public Lst<TroubleTicket> TroubleTickets { get; }
        public Lst<Service> Services { get; }
        public bool IsLoadingTroubleTickets { get; }
        public bool IsLoadingServices { get; }

        public bool IsSubmittingTicket { get; }

        /// <summary>
        /// Both lists come first, then the three flags in the order tickets loading, services
        /// loading, submitting; the default state passes empty lists and false flags.
        /// </summary>
        public TroubleTicketState(Lst<TroubleTicket> troubleTickets, Lst<Service> services, bool isLoadingTroubleTickets, bool isLoadingServices, bool isSubmittingTicket)
        {
            IsLoadingTroubleTickets = isLoadingTroubleTickets;
            TroubleTickets = troubleTickets;
            IsLoadingServices = isLoadingServices;
            IsSubmittingTicket = isSubmittingTicket;
            Services = services;
        }
    }
}
