/*
 * Removes a saved bank account or card as a chain of Redux messages. Dispatching Msg raises the
 * removing flag through StartedHandler, while Handler passes the message to TryRx.TryWithRetry;
 * RequestHandler sends the HTTP DELETE. The outcome becomes Succeeded.Msg or Failed.Msg, and the
 * reducers for both clear the flag. Their Rx handlers either show a success notice and reload the
 * list, or raise a RequestErrored message with user-facing text.
 */
using eBill.Models;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.EnumerableExtensions;
using System.Net;
using eBill.ViewModels.Extensions;
using Flurl.Http;

namespace eBill.ViewModels.Payments
{
    public static class RemovePaymentMethod
    {
        public class Msg : IMsg, IRequest
        {
            public string Id { get; }
            public PaymentType Type { get; }
            public Msg(string id, PaymentType type)
            {
                Id = id;
                Type = type;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // While this flag is set, and the load state is neither Loading nor Errored, the
                // management screen reports RemovingPaymentMethod and its gated commands turn off.
                // Both outcome reducers reset it.
                return current.With(i => i.PaymentMethodsState.RemovingPaymentMethod, true);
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
                // Each removal becomes an inner observable that maps a result to Succeeded.Msg and
                // an error to Failed.Msg.
                var observable = msgs.OfType<Msg>()
                                     .Select(msg => TryRx.TryWithRetry(msg)
                                                         .MapT(x => new Succeeded.Msg() as IMsg)
                                                         .IfErrorT(ex => new Failed.Msg(ex)));

                // Switch follows only the newest removal. If another Msg arrives before the
                // previous one finishes, the earlier inner observable is dropped, so only the
                // newest request's outcome reaches the store.
                return observable.Switch();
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
                    return current.With(i => i.PaymentMethodsState.RemovingPaymentMethod, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                private IDisplayMessages Alerter { get; }
                public RxHandler(IDisplayMessages alerter)
                {
                    Alerter = alerter;
                }

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // WithLatestFrom passes a message only once the state stream has produced an
                    // AppRoot, and the root itself is not used further. Each success shows a
                    // notice and emits LoadPaymentMethods.Msg, so the list is fetched again
                    // without the removed method.
                    return msgs.OfType<Msg>()
                        .WithLatestFrom(states.Select(i => i.AppConfigurationState.AppRoot),
                                        (msg, type) => type)
                        .Select(type =>
                       {
                           Alerter.Notify("Payment method removed.", NotificationState.Success, 6);
                           return new LoadPaymentMethods.Msg();
                       });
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
                    // Failures are passed on as a RequestErrored message carrying the original
                    // exception plus the text to show. The removing flag is reset separately by
                    // the Handler below.
                    return msgs.OfType<Msg>()
                               .Select(msg => new RequestErrored.Msg(msg.Exception,
                                                                     "Failed to remove payment method. Please try again.",
                                                                     "Request Failed") as IMsg);
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.PaymentMethodsState.RemovingPaymentMethod, false);
                }
            }
        }

        public class RequestHandler : IRequestHandler<Msg>
        {
            private IHttpSettings HttpSettings { get; }
            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<Unit> Handle(Msg request, CancellationToken cancellationToken)
            {
                // The path depends on the type: a bank type gives v2/payment/bank/{Id}, and any
                // other type gives v2/payment/card/{Id}. For example, a card with Id 42 yields
                // v2/payment/card/42. The response is discarded and the task completes with Unit.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", request.Type.IsBankEnum() ? "bank" : "card")
                    .AppendPathSegment(request.Id)
                    .AllowHttpStatus(HttpStatusCode.NoContent)
                    .DeleteAsync(cancellationToken)
                    .Select(x => Unit.Value);
            }
        }
    }
}
