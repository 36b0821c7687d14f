/*
 * Fetches the trouble ticket list in Redux-style steps. StartedHandler sets
 * IsLoadingTroubleTickets, and Handler runs the request through TryRx and maps the outcome to a
 * Succeeded or Failed message. The reducers for those messages store the list or empty it,
 * clearing the flag in both cases. The Msg type is also the MediatR request whose RequestHandler
 * issues the authenticated GET, and Failed's RxHandler turns the exception into a RequestErrored
 * message with text for the user.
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
    public static class LoadTroubleTickets
    {
        public class Msg : IMsg, IRequest<TroubleTicketListResponse>
        {
        }
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                return current.With(i => i.TroubleTicketState.IsLoadingTroubleTickets, true);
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
                // Because from...from compiles to SelectMany, two quick Msg dispatches produce two
                // requests whose results are merged in completion order, so the last one to finish
                // decides TroubleTickets.
                return
                    from msg in msgs.OfType<Msg>()
                    from response in TryRx.TryWithRetry<TroubleTicketListResponse>(msg)
                        .MapT(response => new Succeeded.Msg(response.TroubleTickets.Freeze()) as IMsg)
                        .IfErrorT(e => new Failed.Msg(e) as IMsg)
                    select response;
            }
        }
        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public Lst<TroubleTicket> TroubleTickets { get; }
                public Msg(Lst<TroubleTicket> troubleTickets)
                {
                    TroubleTickets = troubleTickets;
                }
            }
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current
                        .With(i => i.TroubleTicketState.IsLoadingTroubleTickets, false)
                        .With(i => i.TroubleTicketState.TroubleTickets, msg.TroubleTickets);
                }
            }
        }
        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }
                /// <summary>
                /// The constructor has no default, so callers must supply the exception; Handler
                /// passes the error it receives.
                /// </summary>
                public Msg(Exception exception)
                {
                    Exception = exception;
                }
            }
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current
                        .With(i => i.TroubleTicketState.IsLoadingTroubleTickets, false)
                        .With(i => i.TroubleTicketState.TroubleTickets, Lst<TroubleTicket>.Empty);
                }
            }
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception,
                                "Failed to retrieve trouble tickets. Please try again."));
                }
            }
        }
        public class RequestHandler : IRequestHandler<Msg, TroubleTicketListResponse>
        {
            private IHttpSettings HttpSettings { get; }
            
            public RequestHandler(IHttpSettings settings)
            {
                HttpSettings = settings;
            }

            public Task<TroubleTicketListResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // Sends a GET to v2/troubletickets relative to the authenticated request; the
                // cancellation token is handed to Flurl, so cancelling aborts the HTTP call.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "troubletickets")
                    .WithJsonAccept()
                    .GetJsonAsync<TroubleTicketListResponse>(cancellationToken);
            }
        }
    }
}
