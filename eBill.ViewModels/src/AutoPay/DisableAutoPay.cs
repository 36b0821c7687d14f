/*
 * Runs the disable-autopay request through the same message flow as the other autopay actions.
 * Dispatching DisableAutoPay.Msg sets DisablingAutoPay through StartedHandler, and Handler passes
 * the same object to TryRx; as a MediatR request it is served by RequestHandler, which posts to
 * the disable endpoint. Success clears the flag, shows a notification and dispatches
 * LoadAutoPayInfo.Msg so autopay data is fetched again. Failure clears the flag and raises
 * RequestErrored, so DisablingAutoPay is cleared on either outcome.
 */
using System;
using MediatR;
using IS.Redux.Navigation.Navigation;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using eBill.ViewModels.Utilities;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using Flurl;
using eBill.ViewModels.Extensions;
using System.Net.Http;

namespace eBill.ViewModels.AutoPay
{
    public static class DisableAutoPay
    {
        /// <summary>
        /// Has no fields because the server call sends an empty body; it is both a Redux message
        /// and a MediatR request that returns no result.
        /// </summary>
        public class Msg : IMsg, IRequest
        {

        }

        public class StartedHandler : IMsgHandler<DisableAutoPay.Msg, AppState>
        {
            public AppState Handle(AppState current, DisableAutoPay.Msg msg)
            {
                return current
                    .With(i => i.AutoPayState.DisablingAutoPay, true);
            }
        }


        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; set; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // The request yields no value, so the Unit result only signals completion; Switch
                // drops an earlier pending attempt when a new Msg arrives, so only the newest
                // attempt's outcome is reported.
                return msgs.OfType<Msg>()
                    .Select(
                        msg => TryRx.TryWithRetry(msg)
                            .MapT<Unit, IMsg>(_ => new Succeeded.Msg())
                            .IfErrorT(ex => new Failed.Msg(ex))
                    )
                    .Switch();
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public Msg()
                {
                }
            }


            public class Handler : IMsgHandler<DisableAutoPay.Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current
                        .With(i => i.AutoPayState.DisablingAutoPay, false)
                    ;
                }
            }

            /// <summary>
            /// Side effects after success run here rather than in the reducer: the alert is shown,
            /// and the returned LoadAutoPayInfo.Msg triggers a reload of autopay info so the screen
            /// reflects the disabled state.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                private IDisplayMessages Alerter { get; }

                public RxHandler(IDisplayMessages alerter)
                {
                    Alerter = alerter;
                }

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<DisableAutoPay.Succeeded.Msg>()
                        .Select<DisableAutoPay.Succeeded.Msg, IMsg>(msg =>
                        {
                            Alerter.Notify("Auto pay disabled.", NotificationState.Success, 6);
                            return new LoadAutoPayInfo.Msg();
                        })
                    ;
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public System.Exception Exception { get; }
                public Msg(System.Exception exception)
                {
                    Exception = exception;
                }
            }


            /// <summary>
            /// Paired with Failed.Handler on the same message: this one maps the exception to a
            /// RequestErrored message with fixed text, while the reducer below clears the busy
            /// flag.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<DisableAutoPay.Failed.Msg>()
                        .Select(
                            msg => new RequestErrored.Msg(msg.Exception, "Failed to disable Auto Pay.", "Request Failed")
                        )
                        ;
                }
            }


            public class Handler : IMsgHandler<DisableAutoPay.Failed.Msg, AppState>
            {
                public AppState Handle(AppState current, DisableAutoPay.Failed.Msg msg)
                {
                    return current
                        .With(i => i.AutoPayState.DisablingAutoPay, false)
                    ;
                }
            }
        }

        public class RequestHandler : AsyncRequestHandler<DisableAutoPay.Msg>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }


            protected override Task Handle(DisableAutoPay.Msg request, CancellationToken cancellationToken)
            {
                // Sends an empty string body to v2/payment/autopay/disable and waits until the
                // full response has been read, but nothing in the response is parsed or returned;
                // the cancellation token is passed into the HTTP call.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", "autopay", "disable")
                    .WithJsonAccept()
                    .PostStringAsync(string.Empty, cancellationToken: cancellationToken, completionOption: HttpCompletionOption.ResponseContentRead)
                    ;
            }
        }
    }
}
