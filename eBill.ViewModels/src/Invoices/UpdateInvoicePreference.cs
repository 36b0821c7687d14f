/*
 * Changes how the account receives invoices by posting the chosen InvoiceDeliveryMethod, and
 * mirrors it into UserInfoState once the request completes without error. StartedHandler raises
 * IsUpdatingInvoicePreference, and Handler sends the Msg through TryRx to RequestHandler. The
 * outcome becomes Succeeded.Msg or Failed.Msg. Success stores the method, clears the flag and
 * shows a notification. Failure clears the flag, leaves the stored method as it was and emits a
 * RequestErrored message.
 */
using Flurl.Http;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using eBill.Models.Account;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;

namespace eBill.ViewModels.Invoices
{
    public static class UpdateInvoicePreference
    {
        public class Msg : IMsg,
            IRequest
        {
            /// <summary>
            /// The requested delivery method: RequestHandler posts it, and on success it is copied
            /// into UserInfoState.
            /// </summary>
            public InvoiceDeliveryMethod InvoiceDeliveryMethod { get; }

            public Msg(InvoiceDeliveryMethod invoiceDeliveryMethod)
            {
                InvoiceDeliveryMethod = invoiceDeliveryMethod;
            }
        }

        public class StartedHandler
            : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Raises the in-progress flag only; the stored delivery method does not change
                // until Succeeded.Handler runs.
                return current.With(i => i.UserInfoState.IsUpdatingInvoicePreference, true);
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
                // SelectMany issues one request per Msg. The request has no result, so success
                // arrives as MediatR's Unit, and the method stored afterwards is taken from the
                // original msg rather than from the response. Errors become a Failed.Msg with no
                // exception attached.
                return
                    msgs.OfType<Msg>()
                        .SelectMany(msg =>
                            TryRx
                                .TryWithRetry(msg)
                                .MapT((Unit _) => (IMsg)new Succeeded.Msg(msg.InvoiceDeliveryMethod))
                                .IfErrorT(e => (IMsg)new Failed.Msg(null)));
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                /// <summary>
                /// The method that was sent; Succeeded.Handler writes it into
                /// UserInfoState.InvoiceDeliveryMethod.
                /// </summary>
                public InvoiceDeliveryMethod InvoiceDeliveryMethod { get; }

                public Msg(
                    InvoiceDeliveryMethod invoiceDeliveryMethod)
                {
                    InvoiceDeliveryMethod = invoiceDeliveryMethod;
                }
            }

            public class Handler
                : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Stores the new method and clears the flag in the same returned state.
                    return
                        current
                            .With(i => i.UserInfoState.InvoiceDeliveryMethod, msg.InvoiceDeliveryMethod)
                            .With(i => i.UserInfoState.IsUpdatingInvoicePreference, false);
                }
            }

            public class RxHandler
                : IRxHandler<AppState>
            {
                private IDisplayMessages DisplayMessages { get; }

                public RxHandler(
                    IDisplayMessages displayMessages)
                {
                    DisplayMessages = displayMessages;
                }

                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states)
                {
                    // Side effect only: each Succeeded.Msg shows a success notification. The
                    // projection returns an empty observable that Switch flattens away, so this
                    // handler emits no messages.
                    return
                        msgs.OfType<Msg>()
                            .Select(msg =>
                            {
                                DisplayMessages.Notify("Invoice preference updated.", NotificationState.Success, 6.0);
                                return Observable.Empty<IMsg>();
                            })
                            .Switch();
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
                    // Only the flag is cleared; InvoiceDeliveryMethod keeps its value, so the
                    // state still shows the method in force before the attempt.
                    return current.With(i => i.UserInfoState.IsUpdatingInvoicePreference, false);
                }
            }

            public class RxHandler
                : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states)
                {
                    // Maps each failure to a RequestErrored message with a fixed title and text.
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to update invoice preference. Please try again.", "Request Failed"));
                }
            }
        }

        public class RequestHandler
            : AsyncRequestHandler<Msg>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings settings)
            {
                HttpSettings = settings;
            }

            /// <summary>
            /// AsyncRequestHandler is MediatR's base for requests with no result, which matches the
            /// Unit that Handler maps. Posts an authenticated request to
            /// v3/account/invoice/preference whose JSON body has one property,
            /// InvoiceDeliveryMethod, and completes after the response body is read.
            /// </summary>
            protected override Task Handle(Msg request, CancellationToken cancellationToken)
            {
                return
                    HttpSettings
                        .GetAuthenticatedRequest()
                        .AppendPathSegments("v3", "account", "invoice", "preference")
                        .PostJsonAsync(new
                        {
                            request.InvoiceDeliveryMethod
                        }, cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
