/*
 * Fetches the account's invoice list over HTTP and records it in AppState through a chain of
 * messages. When LoadInvoices.Msg is dispatched, StartedHandler raises
 * InvoiceState.LoadingInvoices. Handler then sends the same Msg through TryRx, and it reaches
 * RequestHandler because Msg is also a MediatR request. A response becomes Succeeded.Msg and an
 * error becomes Failed.Msg. Their reducers clear the loading flag and store either the list or an
 * empty one, and Failed.RxHandler also emits a RequestErrored message.
 */
using Flurl.Http;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using RaltaTix.Redux.Navigation;
using MediatR;

namespace eBill.ViewModels.Invoices
{
    public static class LoadInvoices
    {
        // message
        public class Msg : IMsg,
            IRequest<InvoiceListResponse>
        {
        }

        public class StartedHandler
            : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Only raises the loading flag; the request itself is issued by Handler, which
                // reacts to the same Msg.
                return current.With(i => i.InvoiceState.LoadingInvoices, true);
            }
        }

        // handler
        public class Handler
            : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }

            public Handler(
                ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(
                IObservable<IMsg> msgs,
                IObservable<AppState> states)
            {
                // SelectMany starts one request per incoming Msg and merges the outcomes, so
                // overlapping loads both run and their Succeeded or Failed messages arrive in
                // completion order. Errors become a Failed.Msg built with no exception, so the
                // RequestErrored message that follows carries a null exception.
                return
                    msgs.OfType<Msg>()
                        .SelectMany(msg =>
                            TryRx
                                .TryWithRetry<InvoiceListResponse>(msg)
                                .MapT((InvoiceListResponse response) => (IMsg)new Succeeded.Msg(response.Invoices.Freeze()))
                                .IfErrorT(e => new Failed.Msg(null)));
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                /// <summary>
                /// Frozen list taken from the response, which Succeeded.Handler stores as
                /// InvoiceState.Invoices.
                /// </summary>
                public Lst<Invoice> Invoices { get; }

                public Msg(
                    Lst<Invoice> invoices)
                {
                    Invoices = invoices;
                }
            }

            public class Handler
                : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // The two With calls are chained, so the single returned state both clears the
                    // loading flag and holds the new invoices.
                    return
                        current
                            .With(i => i.InvoiceState.LoadingInvoices, false)
                            .With(i => i.InvoiceState.Invoices, msg.Invoices);
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public System.Exception Exception { get; }

                public Msg(
                    System.Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler
                : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // On failure the list is reset to empty rather than kept, so a failed reload
                    // also drops invoices that were loaded earlier.
                    return
                        current
                            .With(i => i.InvoiceState.LoadingInvoices, false)
                            .With(i => i.InvoiceState.Invoices, Lst<Invoice>.Empty);
                }
            }

            public class RxHandler
                : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states)
                {
                    // Turns each Failed.Msg into a RequestErrored message with a fixed title and
                    // text, passing its exception along.
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to retrieve invoices. Please try again.", "Request Failed"));
                }
            }
        }

        public class RequestHandler
            : IRequestHandler<Msg, InvoiceListResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(
                IHttpSettings settings)
            {
                HttpSettings = settings;
            }

            public Task<InvoiceListResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // Sends an authenticated GET to v3/account/invoice asking for JSON and
                // deserializes the body into InvoiceListResponse. With ResponseContentRead, the
                // task finishes only after the whole body is read, and the cancellation token
                // aborts the call.
                return
                    HttpSettings
                        .GetAuthenticatedRequest()
                        .AppendPathSegments("v3", "account", "invoice")
                        .WithJsonAccept()
                        .GetJsonAsync<InvoiceListResponse>(cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
