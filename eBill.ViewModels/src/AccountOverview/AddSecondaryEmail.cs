/*
 * Adds a secondary email address for the signed-in user through a Redux-style message flow.
 * Dispatching Msg makes StartedHandler set UserInfoState.IsUpdatingEmail, while Handler passes the
 * same message to TryRx.TryWithRetry and maps its outcome to Succeeded.Msg or Failed.Msg. Both
 * outcome handlers clear the flag. Success also shows a notification and requests account info
 * again, and failure becomes a RequestErrored message with user-facing text. Msg is also a MediatR
 * request, and RequestHandler posts the address to the web API.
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
    public static class AddSecondaryEmail
    {
        public class Msg : IMsg, IRequest
        {
            public string SecondaryEmail { get; }
            public Msg(string secondaryEmail) => SecondaryEmail = secondaryEmail;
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
            /// SelectMany merges every attempt, so two quick submissions each yield their own
            /// Succeeded or Failed message; a later one never cancels an earlier one.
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

            public class RxHandler : IRxHandler<AppState>
            {
                IDisplayMessages DisplayMessages { get; }
                public RxHandler(IDisplayMessages displayMessages) => DisplayMessages = displayMessages;
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs.OfType<Msg>()
                    .Select(msg =>
                    {
                        // The notification is a side effect inside Select, so it fires once for
                        // each Succeeded message this handler receives.
                        DisplayMessages.Notify("Secondary email added.", NotificationState.Success, 6);
                        // The returned message is dispatched next, so account info is requested
                        // again after every successful add.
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
                public AppState Handle(AppState current, Msg msg) => current.With(i => i.UserInfoState.IsUpdatingEmail, false);
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// The raw exception is passed along with a fixed message, and RequestErrored
                /// decides how it is shown.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs.OfType<Msg>()
                    .Select(msg => new RequestErrored.Msg(msg.Exception, $"Failed to update secondary email. Please try again.") as IMsg);
            }
        }

        public class RequestHandler : AsyncRequestHandler<Msg>
        {
            IHttpSettings HttpSettings { get; }
            public RequestHandler(IHttpSettings settings) => HttpSettings = settings;

            /// <summary>
            /// Sends an authenticated POST to v2/webuser/emails with a JSON body holding only
            /// Email, and ignores the response body. Flurl throws on a non-success status by
            /// default, which is how a rejected request reaches the error path.
            /// </summary>
            protected override Task Handle(Msg request, CancellationToken cancellationToken) => HttpSettings.GetAuthenticatedRequest()
            .AppendPathSegments("v2", "webuser", "emails")
            .PostJsonAsync(new
            {
                Email = request.SecondaryEmail
            }, cancellationToken);
        }
    }
}
