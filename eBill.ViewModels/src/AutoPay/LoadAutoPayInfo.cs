/*
 * Loads the user's autopay settings through a Redux-style message flow. Dispatching `Msg` marks
 * the autopay load as in progress. The Rx handler then passes the same `Msg` to `TryRx`, and the
 * message also serves as a MediatR request that `RequestHandler` answers with an authenticated
 * GET. Success copies the response into `AutoPayState` and marks it loaded. Failure marks it
 * errored and emits a `RequestErrored` message with user-facing text.
 */
using MediatR;
using eBill.Models;
using System;
using System.Linq;
using System.Reactive.Linq;
using static eBill.ViewModels.Base.LoadState;
using static eBill.ViewModels.ReduxStates.AppState;
using RaltaTix.Redux;
using System.Threading.Tasks;
using System.Threading;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using System.Net.Http;
using static RaltaTix.Functional.Prelude;
using System.Collections.Immutable;
using eBill.ViewModels.Extensions;
using static RaltaTix.Functional.WithExtensions;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using eBill.ViewModels.Base;

namespace eBill.ViewModels.AutoPay
{
    public static class LoadAutoPayInfo
    {
        /// <summary>
        /// Carries no data, so every load fetches the same endpoint; the same object serves as the
        /// store message and as the request whose reply is `AutoPayDetailsResponse`.
        /// </summary>
        public class Msg : IMsg, IRequest<AutoPayDetailsResponse>
        {
            public Msg()
            {

            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Only the load flag changes here; the other autopay fields keep their previous
                // values until `Succeeded` overwrites them.
                return current
                        .With(i => i.AutoPayState.LoadingAutopayData, Loading);
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // `Switch` drops the pending inner observable when a newer `Msg` arrives, so only
                // the latest load can produce `Succeeded` or `Failed`; the error branch becomes a
                // `Failed.Msg` rather than being passed on unchanged.
                return msgs.OfType<Msg>()
                    .Select(msg => TryRx.TryWithRetry(msg)
                                .MapT(response => (IMsg)new Succeeded.Msg(response))
                                .IfErrorT(exception => (IMsg)new Failed.Msg(exception))
                           )
                    .Switch();
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public AutoPayDetailsResponse Response { get; }

                public Msg(AutoPayDetailsResponse response)
                {
                    Response = response;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Every field comes from the same response in one state update, and
                    // `LoadingAutopayData` is set to `Loaded` as the final step of that update.
                    return current
                            .With(i => i.AutoPayState.AutopayEnabled, msg.Response.IsAutoPayEnabled)
                            .With(i => i.AutoPayState.AvailableBankDrawDays, msg.Response.AvailableACHDrawDays.Freeze())
                            .With(i => i.AutoPayState.AvailableCardDrawDays, msg.Response.AvailableCardChargeDays.Freeze())
                            .With(i => i.AutoPayState.CurrentAutopayDay, msg.Response.CurrentAutoPayDay)
                            .With(i => i.AutoPayState.CurrentAutoPayMethodId, i => 
                                        {
                                            // A null `BankAccounts` or `CreditCards` list yields
                                            // null here through `?.`, the same as a list with no
                                            // enrolled entry.
                                            var currentBankAccount = msg.Response.AvailablePaymentMethods.BankAccounts?.FirstOrDefault(ac => ac.EnrolledInAutoPay);
                                            var currentCreditCard = msg.Response.AvailablePaymentMethods.CreditCards?.FirstOrDefault(ac => ac.EnrolledInAutoPay);

                                            // A card takes priority over a bank account. If bank
                                            // account 12 and card 7 are both enrolled, the result
                                            // is 7; if neither is enrolled, the method ID becomes
                                            // null.
                                            return currentCreditCard != null ? currentCreditCard.CreditCardID : currentBankAccount?.BankAccountID;
                                        }
                                )
                            .With(i => i.AutoPayState.DefaultBankDrawDay, msg.Response.DefaultACHDay)
                            .With(i => i.AutoPayState.DefaultCardDrawDay, msg.Response.DefaultCCDay)
                            .With(i => i.AutoPayState.Messages, msg.Response.Messages.Freeze())
                            .With(i => i.AutoPayState.PaymentMethods, msg.Response.AvailablePaymentMethods)
                            .With(i => i.AutoPayState.LoadingAutopayData, Loaded);
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                public Msg(Exception exception)
                {
                    Exception = exception;
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // `Failed.Msg` is consumed twice. This stream turns it into a `RequestErrored`
                    // message with a body text and a title, while `Handler` below sets the load
                    // state to `Errored`.
                    return msgs.OfType<Msg>()
                                .Select(msg => new Utilities.RequestErrored.Msg(msg.Exception,
                                                    "Failed to load current payment information.",
                                                    "Request Failed"));
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current
                            .With(i => i.AutoPayState.LoadingAutopayData, Errored);
                }
            }
        }

        public class RequestHandler : IRequestHandler<Msg, AutoPayDetailsResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<AutoPayDetailsResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // `ResponseContentRead` makes the call wait for the whole body before JSON
                // deserialization, and the caller's cancellation token is passed through to the
                // HTTP request.
                return HttpSettings.GetAuthenticatedRequest()
                                   .AppendPathSegments("v2", "payment", "autopay")
                                   .WithJsonAccept()
                                   .GetJsonAsync<AutoPayDetailsResponse>(cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
