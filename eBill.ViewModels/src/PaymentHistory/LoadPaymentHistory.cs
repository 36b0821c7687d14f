/*
 * Loads the user's payment history through a message flow. When Msg is dispatched, StartedHandler
 * sets the loading flag and clears the list. Handler passes the same Msg, which is also an
 * IRequest, to TryRx.TryWithRetry and turns the outcome into Succeeded.Msg or Failed.Msg. Those
 * reducers clear the loading flag and store either the returned payments or an empty list, and
 * Failed.RxHandler also raises a RequestErrored message. RequestHandler performs the authenticated
 * HTTP GET that supplies the data.
 */
using eBill.Models;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Reactive.Linq;
using eBill.ViewModels.Extensions;
using static System.Net.Http.HttpCompletionOption;
using System.Threading.Tasks;
using System.Threading;
using Flurl.Http;

namespace eBill.ViewModels.PaymentHistory
{
    public static class LoadPaymentHistory
    {
        public class Msg : IMsg, IRequest<GetPaymentHistoryResponse>
        {
        }

        public class StartedHandler :
            IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// Clearing PastPayments up front keeps stale results from showing while the new
            /// request is in flight.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) =>
                current
                    .With(
                        i => i.PaymentHistoryState.IsLoadingPaymentHistory, true
                    )
                    .With(i => i.PaymentHistoryState.PastPayments, Lst<PastPayment>.Empty);
        }


        public class Handler : IRxHandler<AppState>
        {
            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }


            public ITryRx TryRx { get; }


            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs
                    .OfType<Msg>()
                    .SelectMany(msg =>
                        TryRx
                            .TryWithRetry<GetPaymentHistoryResponse>(msg)
                            .MapT(response => (IMsg)new Succeeded.Msg(response.PastPayments.Freeze()))
                            .IfErrorT(e => new Failed.Msg())
                    );
        }


        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public Msg(Lst<PastPayment> pastPayments)
                {
                    PastPayments = pastPayments;
                }


                public Lst<PastPayment> PastPayments { get; }
            }


            public class Handler :
                IMsgHandler<Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Succeeded.Msg msg) =>
                    current
                        .With(
                            i => i.PaymentHistoryState.IsLoadingPaymentHistory,
                            false
                        )
                        .With(
                            i => i.PaymentHistoryState.PastPayments,
                            msg.PastPayments
                        );
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }


                public Exception Exception { get; }
            }


            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                /// <summary>
                /// On failure the list is emptied rather than keeping earlier results.
                /// </summary>
                public AppState Handle(AppState current, Failed.Msg msg) =>
                    current
                        .With(i => i.PaymentHistoryState.IsLoadingPaymentHistory, false)
                        .With(
                            i => i.PaymentHistoryState.PastPayments,
                            Lst<PastPayment>.Empty
                        );
            }


            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Runs alongside the Failed reducer and converts each failure into a
                /// RequestErrored.Msg with a fixed text and title, forwarding whatever Exception
                /// the message holds.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs
                        .OfType<Failed.Msg>()
                        .Select(msg =>
                            new RequestErrored.Msg(
                                msg.Exception,
                                "Failed to retrieve payment history.",
                                "Request Failed"
                            )
                        );
            }
        }


        public class RequestHandler : IRequestHandler<Msg, GetPaymentHistoryResponse>
        {
            public RequestHandler(IHttpSettings settings)
            {
                HttpSettings = settings;
            }


            private IHttpSettings HttpSettings { get; }


            /// <summary>
            /// Sends an authenticated GET to v2/paymenthistory asking for JSON and completes only
            /// after the whole response body is read.
            /// </summary>
            public Task<GetPaymentHistoryResponse> Handle(Msg request, CancellationToken cancellationToken) =>
                HttpSettings
                    .GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "paymenthistory")
                    .WithJsonAccept()
                    .GetJsonAsync<GetPaymentHistoryResponse>(cancellationToken, ResponseContentRead);
        }
    }
}
