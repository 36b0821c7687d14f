using System;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using Serilog;

namespace eBill.ViewModels.Payments
{
    /// <summary>
    /// Load the user's current payment details.
    /// </summary>
    public static class LoadPaymentOverview
    {
        /// <see cref="IMsg" />
        public class Msg : IMsg, IRequest<PaymentDetailsResponse>
        {
        }

        /// <see cref="IMsgHandler{TMsg,TState}"/>
        public class StartedHandler : IMsgHandler<LoadPaymentOverview.Msg, AppState>
        {
            /// <summary>
            /// Handle the message.
            /// </summary>
            /// <param name="current">Current representation of <see cref="AppState" />.</param>
            /// <param name="msg">Message being processed.</param>
            /// <returns>Updated state.</returns>
            public AppState Handle(AppState current, Msg msg)
            {
                // Sets the overview's loading flag. Both the Succeeded and Failed handlers clear
                // it again, so one of them must run for every request that starts.
                return current.With(i => i.PaymentState.IsLoadingPaymentOverview, true);
            }
        }

        /// <see cref="IRxHandler{TState}"/>
        public class Handler : IRxHandler<AppState>
        {
            /// <see cref="ITryRx"/>
            private ITryRx TryRx { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Handler" /> class.
            /// </summary>
            /// <param name="tryRx">Try asynchronous operations asynchronously.</param>
            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// Handles an observable.
            /// </summary>
            /// <param name="msgs">Messages to listen to.</param>
            /// <param name="states">States to listen to.</param>
            /// <returns>Observable.</returns>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // Switch drops the in-flight request whenever a newer Msg arrives, so only the
                // latest overview response reaches the state. A request error becomes a Failed
                // message and does not end the stream.
                return msgs
                    .OfType<Msg>()
                    .Select(msg => TryRx
                        .TryWithRetry(msg)
                        .MapT(info => (IMsg)new Succeeded.Msg(info))
                        .IfErrorT(ex => (IMsg)new Failed.Msg(ex)))
                    .Switch();
            }
        }

        /// <summary>
        /// Contains concepts for when an operation succeeds.
        /// </summary>
        public static class Succeeded
        {
            /// <summary>
            /// Successful message.
            /// </summary>
            public class Msg : IMsg
            {
                /// <summary>
                /// Response from the server.
                /// </summary>
                public PaymentDetailsResponse Response { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg" /> class.
                /// </summary>
                /// <param name="response">Response from the server.</param>
                public Msg(PaymentDetailsResponse response)
                {
                    Response = response;
                }
            }

            /// <summary>
            /// Handler when the operation succeeds.
            /// </summary>
            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                /// <summary>
                /// Handle the message.
                /// </summary>
                /// <param name="current">Current representation of <see cref="AppState" />.</param>
                /// <param name="msg">Message being processed.</param>
                /// <returns>Updated state.</returns>
                public AppState Handle(AppState current, Msg msg)
                {
                    // PastDue is optional in the response: when it is null, the past-due amount is
                    // stored as 0. The other amounts are copied as they are.
                    return current
                        .With(i => i.PaymentState.AmountDue, msg.Response.BalanceDue)
                        .With(i => i.PaymentState.RemainingDue, msg.Response.RemainingBalance)
                        .With(i => i.PaymentState.PendingPayments, msg.Response.PendingAmount)
                        .With(i => i.PaymentState.PastDue, msg.Response.PastDue?.PastDueAmount ?? 0M)
                        .With(i => i.PaymentState.PaymentDueDate, msg.Response.PaymentDueDate)
                        .With(i => i.PaymentState.PaymentMethods, msg.Response.AvailablePaymentMethods)
                        .With(i => i.PaymentState.Messages, msg.Response.Messages.Freeze())
                        .With(i => i.PaymentState.IsLoadingPaymentOverview, false);
                }
            }
        }

        /// <summary>
        /// Contains concepts from when an operation fails.
        /// </summary>
        public static class Failed
        {
            /// <summary>
            /// Action that failed.
            /// </summary>
            public class Msg : IMsg
            {
                /// <summary>
                /// Exception thrown during handling.
                /// </summary>
                public Exception Exception { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg" /> class.
                /// </summary>
                /// <param name="exception">Exception thrown during handling.</param>
                public Msg(Exception exception)
                {
                    Exception = exception;
                }
            }

            /// <summary>
            /// Handler for once the action fails.
            /// </summary>
            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                /// <summary>
                /// Handle the message.
                /// </summary>
                /// <param name="current">Current representation of <see cref="AppState" />.</param>
                /// <param name="msg">Message being processed.</param>
                /// <returns>Updated state.</returns>
                public AppState Handle(AppState current, Msg msg)
                {
                    // Only the loading flag is cleared. The amounts, due date and messages from
                    // any earlier successful load stay in the state.
                    return current.With(i => i.PaymentState.IsLoadingPaymentOverview, false);
                }
            }

            /// <summary>
            /// Handler to handle side effects of the operation.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Handles observables.
                /// </summary>
                /// <param name="msgs">Messages we receive.</param>
                /// <param name="states">states we receive.</param>
                /// <returns>An Observable of <see cref="IMsg" />s.</returns>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // Observable.Return followed by Switch yields the same single RequestErrored
                    // per failure as a plain Select would, just through an inner observable.
                    return msgs
                        .OfType<Failed.Msg>()
                        .Select(msg => Observable.Return(new RequestErrored.Msg(
                            exception: msg.Exception,
                            fallbackErrorMessage: "Failed to load payment data.",
                            title: "Request Failed")))
                        .Switch();
                }
            }
        }

        /// <see cref="IRequestHandler{TRequest,TResponse}"/>
        public class RequestHandler : IRequestHandler<Msg, PaymentDetailsResponse>
        {
            /// <see cref="IHttpSettings" />
            private IHttpSettings HttpSettings { get; }
            
            /// <summary>
            /// Initializes a new instance of the <see cref="RequestHandler"/> class.
            /// </summary>
            /// <param name="httpSettings"><see cref="IHttpSettings" /></param>
            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            /// <summary>
            /// This method handles the contacting the server using <see cref="Flurl.Http"/>.
            /// </summary>
            /// <param name="request">Client's request.</param>
            /// <param name="cancellationToken">Cancellation token.</param>
            /// <returns><see cref="PaymentDetailsResponse"/>.</returns>
            public Task<PaymentDetailsResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // Same shape as the payment-methods request but against the "onetime" path. The
                // token cancels the call, and the body is fully read before deserializing into
                // PaymentDetailsResponse.
                return HttpSettings
                    .GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", "onetime")
                    .WithJsonAccept()
                    .GetJsonAsync<PaymentDetailsResponse>(cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
