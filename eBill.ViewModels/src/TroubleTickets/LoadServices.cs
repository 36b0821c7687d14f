/*
 * Loads the list of services for trouble tickets as a Redux-style flow. StartedHandler raises
 * IsLoadingServices. Handler sends the same Msg, which is also the MediatR request that
 * RequestHandler answers with an HTTP GET, and turns the outcome into a Succeeded or Failed
 * message. Succeeded stores the service list, Failed empties it, and both clear the loading flag.
 * Failed's RxHandler re-emits the error as a RequestErrored message with text for the user, so the
 * loading flag stays true until one of the two follow-up messages is reduced.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using static RaltaTix.Functional.WithExtensions;
using static RaltaTix.Functional.GenExt;

namespace eBill.ViewModels.TroubleTickets
{
    public static class LoadServices
    {
        public class Msg : IMsg, IRequest<ServiceListResponse>
        {
        }
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // This is a reducer only: it sets the flag and leaves Services untouched, so the
                // previous list stays in state while loading.
                return current.With(i => i.TroubleTicketState.IsLoadingServices, true);
            }
        }
        public class Handler : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // The nested from compiles to SelectMany, so each Msg starts its own request and a
                // later load does not cancel an earlier one; both outcomes reach the state in the
                // order they complete.
                return
                    from msg in msgs.OfType<Msg>()
                    from response in TryRx.TryWithRetry<ServiceListResponse>(msg)
                        .MapT(response => new Succeeded.Msg(response.Services.Freeze()) as IMsg)
                        .IfErrorT(e => new Failed.Msg() as IMsg)
                    select response;
            }
        }
        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public Lst<Service> Services { get; }
                public Msg(Lst<Service> troubleTickets)
                {
                    Services = troubleTickets;
                }
            }
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current
                        .With(i => i.TroubleTicketState.IsLoadingServices, false)
                        .With(i => i.TroubleTicketState.Services, msg.Services);
                }
            }
        }
        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current
                        .With(i => i.TroubleTicketState.IsLoadingServices, false)
                        .With(i => i.TroubleTicketState.Services, Lst<Service>.Empty);
                }
            }
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception,
                                "Failed to retrieve list of services. Please try again."));
                }
            }
        }
        public class RequestHandler : IRequestHandler<Msg, ServiceListResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings settings)
            {
                HttpSettings = settings;
            }

            public Task<ServiceListResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // Requests v2/services under the authenticated base request; Flurl throws on a
                // non-success status by default, so the caller gets an exception rather than a
                // partial response.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "services")
                    .WithJsonAccept()
                    .GetJsonAsync<ServiceListResponse>(cancellationToken);
            }
        }
    }
}
