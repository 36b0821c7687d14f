/*
 * Submits a new trouble ticket. StartedHandler sets IsSubmittingTicket, Handler runs the Msg
 * through TryRx and maps the outcome to Succeeded or Failed, and both reducers clear the flag
 * again. The Msg is also the MediatR request, and RequestHandler posts it as JSON, so its
 * properties form the request body. On success an RxHandler shows a notification and emits nothing
 * further; on failure an RxHandler emits RequestErrored with a message for the user. Unlike the
 * load flows, no list in state is changed here.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using static RaltaTix.Functional.WithExtensions;
using static RaltaTix.Functional.GenExt;

namespace eBill.ViewModels.TroubleTickets
{
    public class SubmitTroubleTicket
    {
        /// <summary>
        /// The whole object is serialized as the POST body, so renaming ServiceIds, ContactName,
        /// ContactPhone or Notes changes the JSON the server receives.
        /// </summary>
        public class Msg : IMsg, IRequest
        {
            public List<int> ServiceIds { get; }
            public string ContactName { get; }
            public string ContactPhone { get; }
            public string Notes { get; }
            
            public Msg(List<int> serviceIds, string contactName, string contactPhone, string notes)
            {
                ServiceIds = serviceIds;
                ContactName = contactName;
                ContactPhone = contactPhone;
                Notes = notes;
            }
        }
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // This is set before the request starts, and only the Succeeded or Failed reducer
                // clears it, so if neither message arrives the flag stays true.
                return current.With(i => i.TroubleTicketState.IsSubmittingTicket, true);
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
                return
                    from msg in msgs.OfType<Msg>()
                    from results in TryRx.TryWithRetry(msg)
                        .MapT(_ => new Succeeded.Msg() as IMsg)
                        .IfErrorT(e => new Failed.Msg() as IMsg)
                    select results;
            }
        }
        public static class Succeeded
        {
            public class Msg : IMsg
            {
            }
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.TroubleTicketState.IsSubmittingTicket, false);
                }
            }
            public class RxHandler : IRxHandler<AppState>
            {
                private IDisplayMessages DisplayMessages { get; }

                public RxHandler(IDisplayMessages displayMessages)
                {
                    DisplayMessages = displayMessages;
                }

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // The notification is a side effect inside SelectMany; returning
                    // Observable.Empty means this handler never dispatches a further message.
                    return
                        msgs.OfType<Msg>()
                            .SelectMany(msg =>
                            {
                                DisplayMessages.Notify("Ticket submitted.", NotificationState.Success);
                                return Observable.Empty<IMsg>();
                            });
                }
            }
        }
        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }
                /// <summary>
                /// The exception is optional, so a Failed message may carry null, and
                /// RequestErrored then receives only the text with no cause.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.TroubleTicketState.IsSubmittingTicket, false);
                }
            }
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception,
                                "Failed to submit trouble ticket. Please try again."));
                }
            }
        }
        public class RequestHandler : AsyncRequestHandler<Msg>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings settings)
            {
                HttpSettings = settings;
            }

            protected override Task Handle(Msg request, CancellationToken cancellationToken)
            {
                // Posts to v2/troubletickets/Submit with the message as the JSON body; a
                // non-success status faults the returned Task through Flurl's exception.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "troubletickets", "Submit")
                    .PostJsonAsync(request, cancellationToken);
            }
        }
    }
}
