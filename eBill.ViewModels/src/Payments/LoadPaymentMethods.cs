using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.Payments
{
    /// <summary>
    /// Load all the active payment methods.
    /// </summary>
    public static class LoadPaymentMethods
    {
        /// <see cref="IMsg" />
        public class Msg : IMsg, IRequest<PaymentMethodsResponse>
        {
        }

        /// <see cref="IMsgHandler{TMsg,TState}"/>
        public class StartedHandler : IMsgHandler<LoadPaymentMethods.Msg, AppState>
        {
            /// <summary>
            /// Handle the message.
            /// </summary>
            /// <param name="current">Current representation of <see cref="AppState" />.</param>
            /// <param name="msg">Message being processed.</param>
            /// <returns>Updated state.</returns>
            public AppState Handle(AppState current, Msg msg)
            {
                // Marks the payment-methods load as in progress before any request goes out; the
                // Succeeded and Failed handlers are the only places shown that move it on to
                // Loaded or Errored.
                return current.With(i => i.PaymentMethodsState.LoadingPaymentMethods, LoadState.Loading);
            }
        }

        /// <see cref="IRxHandler{TState}"/>
        public class Handler : IRxHandler<AppState>
        {
            /// <see cref="ITryRx"/>
            private ITryRx TryRx { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Handler"/> class.
            /// </summary>
            /// <param name="tryRx">Try async actions asynchronously.</param>
            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// Handles observables.
            /// </summary>
            /// <param name="msgs">Messages we receive.</param>
            /// <param name="states">states we receive.</param>
            /// <returns>An Observable of <see cref="IMsg" />s.</returns>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // Switch keeps only the newest request: a second Msg that arrives while one is in
                // flight drops the earlier inner observable, so a stale response can't overwrite a
                // newer one. Each inner observable yields exactly one outcome message, Succeeded
                // or Failed, so the stream keeps running when a request errors.
                return msgs
                    .OfType<Msg>()
                    .Select(msg => TryRx
                        .TryWithRetry(msg)
                        .MapT(response => (IMsg)new Succeeded.Msg(response))
                        .IfErrorT(ex => (IMsg)new Failed.Msg(ex)))
                    .Switch();
            }
        }

        /// <summary>
        /// Contains concepts for when the operation succeeds.
        /// </summary>
        public static class Succeeded
        {
            /// <summary>
            /// Action that was completed successfully.
            /// </summary>
            public class Msg : IMsg
            {
                /// <summary>
                /// Server's response.
                /// </summary>
                public PaymentMethodsResponse Response { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg" /> class.
                /// </summary>
                /// <param name="response">Server's response.</param>
                public Msg(PaymentMethodsResponse response)
                {
                    Response = response;
                }
            }

            /// <summary>
            /// Pure handler for result of the operation.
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
                    // Both lookups take only the first enrolled entry, so if the server marks
                    // several methods as enrolled, any later ones are ignored. A null method list
                    // or a null collection gives null here, not an exception.
                    var automatedBankAccount = msg.Response.PaymentMethods?.BankAccounts?.FirstOrDefault(ac => ac.EnrolledInAutoPay);
                    var automatedCreditCard = msg.Response.PaymentMethods?.CreditCards?.FirstOrDefault(ac => ac.EnrolledInAutoPay);
                    // A credit card takes priority over a bank account. If both are enrolled, the
                    // card's ID becomes the current autopay method and the bank account is
                    // ignored.
                    if (automatedCreditCard != null)
                    {
                        current = current
                            .With(i => i.AutoPayState.AutopayEnabled, true)
                            .With(i => i.AutoPayState.CurrentAutoPayMethodId, automatedCreditCard.CreditCardID);
                    }
                    else if (automatedBankAccount != null)
                    {
                        current = current
                            .With(i => i.AutoPayState.AutopayEnabled, true)
                            .With(i => i.AutoPayState.CurrentAutoPayMethodId, automatedBankAccount.BankAccountID);
                    }
                    else
                    {
                        // With no enrolled method, the ID is reset to an empty string rather than
                        // left as is, so an ID from an earlier load can't survive into this state.
                        current = current
                            .With(i => i.AutoPayState.AutopayEnabled, false)
                            .With(i => i.AutoPayState.CurrentAutoPayMethodId, string.Empty);
                    }

                    // Each permission flag falls back to false when PaymentMethods is null, so a
                    // missing list disables bank accounts, cards, card updates and autopay
                    // deletion. The list itself is stored as received, and that can be null.
                    return current
                        .With(i => i.PaymentMethodsState.LoadingPaymentMethods, LoadState.Loaded)
                        .With(i => i.PaymentMethodsState.PaymentMethods, msg.Response.PaymentMethods)
                        .With(i => i.PaymentMethodsState.AllowsBankAccounts, msg.Response.PaymentMethods?.AllowBankAccounts ?? false)
                        .With(i => i.PaymentMethodsState.AllowsCreditCards, msg.Response.PaymentMethods?.AllowCreditCards ?? false)
                        .With(i => i.PaymentMethodsState.AllowCreditCardUpdates, msg.Response.PaymentMethods?.AllowCreditCardUpdates ?? false)
                        .With(i => i.PaymentMethodsState.AllowDeletingAutopayMethod, msg.Response.PaymentMethods?.AllowAutopayCancellation ?? false);
                }
            }
        }

        /// <summary>
        /// Contains concepts for when the operation fails.
        /// </summary>
        public static class Failed
        {
            /// <summary>
            /// Action that failed.
            /// </summary>
            public class Msg : IMsg
            {
                /// <summary>
                /// Exception thrown during processing.
                /// </summary>
                public Exception Exception { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg" /> class.
                /// </summary>
                /// <param name="exception">Exception thrown during processing.</param>
                public Msg(Exception exception)
                {
                    Exception = exception;
                }
            }

            /// <summary>
            /// Handler to process side effects of the operation.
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
                    // Turns every failure into a user-facing RequestErrored message carrying the
                    // original exception. The loading state is changed separately by the Handler
                    // below, so both handlers see each Failed message.
                    return msgs
                        .OfType<Failed.Msg>()
                        .Select(msg => new RequestErrored.Msg(
                            exception: msg.Exception,
                            fallbackErrorMessage: "Failed to retrieve current payment methods.",
                            title: "Request Failed"));
                }
            }

            /// <summary>
            /// Handler for when the operation failed.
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
                    // Errored, not Loading, is kept after a failure, so the state can tell a
                    // failed load from one still running.
                    return current.With(i => i.PaymentMethodsState.LoadingPaymentMethods, LoadState.Errored);
                }
            }
        }

        /// <see cref="IRequestHandler{TRequest,TResponse}"/>
        public class RequestHandler : IRequestHandler<Msg, PaymentMethodsResponse>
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
            /// <returns><see cref="PaymentMethodsResponse"/>.</returns>
            public Task<PaymentMethodsResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // The cancellation token is passed to the HTTP call, so cancelling the request
                // aborts it. ResponseContentRead waits for the whole body to be buffered before
                // the JSON is deserialized.
                return HttpSettings
                    .GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", "methods")
                    .WithJsonAccept()
                    .GetJsonAsync<PaymentMethodsResponse>(cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
