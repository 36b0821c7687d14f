/*
 * Drives a primary-email change through the store in stages. Dispatching Msg lets StartedHandler
 * raise UserInfoState.IsUpdatingEmail, while Handler passes the same message to TryRx.TryWithRetry
 * and turns its result into a Succeeded or Failed message. Both outcome handlers clear the flag.
 * On success a toast is shown and RetrieveAccountInfo is dispatched; on failure the exception goes
 * on as RequestErrored with a user-facing text. Msg is also a MediatR request, and RequestHandler
 * is its handler that performs the HTTP PUT.
 */
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace eBill.ViewModels.AccountOverview
{
    /// <summary>
    /// Changes the logged-in user's primary email. IsUpdatingEmail is set on start and cleared on
    /// either outcome.
    /// </summary>
    public static class UpdatePrimaryEmail
    {
        /// <summary>
        /// Serves both as the store message and as the MediatR request. The one object carries the
        /// new address from dispatch to the HTTP body.
        /// </summary>
        public class Msg : IMsg, IRequest
        {
            public string PrimaryEmail { get; }
            public Msg(string primaryEmail) => PrimaryEmail = primaryEmail;
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) => current.With(i => i.UserInfoState.IsUpdatingEmail, true);
        }

        public class Handler : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }
            public Handler(ITryRx tryRx) => TryRx = tryRx;

            /// <summary>
            /// SelectMany starts a request for every Msg without waiting for earlier ones, so two
            /// quick submissions run side by side. A success result becomes Succeeded.Msg, and an
            /// error result becomes Failed.Msg carrying the exception.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs.OfType<Msg>()
                .SelectMany(msg => TryRx.TryWithRetry(msg).MapT(_ => new Succeeded.Msg() as IMsg)
                .IfErrorT(e => new Failed.Msg(e) as IMsg));
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            { }

            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Succeeded.Msg msg) => current.With(i => i.UserInfoState.IsUpdatingEmail, false);
            }

            /// <summary>
            /// Shows a notice, then reloads the account info so the store holds the new address.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                IDisplayMessages DisplayMessages { get; }
                public RxHandler(IDisplayMessages displayMessages) => DisplayMessages = displayMessages;
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs.OfType<Msg>()
                    .Select(msg =>
                    {
                        // The last argument is the toast's duration in seconds.
                        DisplayMessages.Notify("Primary email updated.", NotificationState.Success, 6);
                        return new RetrieveAccountInfo.Msg(false) as IMsg;
                    });
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }
                public Msg(Exception exception) => Exception = exception;
            }

            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                /// <summary>
                /// Clearing the flag on failure as well as on success keeps the screen from staying
                /// in its busy state after an error.
                /// </summary>
                public AppState Handle(AppState current, Msg msg) => current.With(i => i.UserInfoState.IsUpdatingEmail, false);
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Makes no state change itself. The exception is passed on in RequestErrored.Msg
                /// together with the text to show the user.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs.OfType<Msg>()
                    .Select(msg => new RequestErrored.Msg(msg.Exception, $"Failed to update primary email. Please try again.") as IMsg);
            }
        }

        public class RequestHandler : AsyncRequestHandler<Msg>
        {
            IHttpSettings HttpSettings { get; }
            public RequestHandler(IHttpSettings settings) => HttpSettings = settings;

            /// <summary>
            /// Sends a PUT to v2/webuser/emails/primary on the authenticated request, with a JSON
            /// body whose only field is Email. The cancellation token is passed through to the
            /// call.
            /// </summary>
            protected override Task Handle(Msg request, CancellationToken cancellationToken) => HttpSettings.GetAuthenticatedRequest()
            .AppendPathSegments("v2", "webuser", "emails", "primary")
            .PutJsonAsync(new
            {
                Email = request.PrimaryEmail
            }, cancellationToken);
        }
    }
}
