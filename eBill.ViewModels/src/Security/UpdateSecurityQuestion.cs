/*
 * Collects the message and handlers for updating the user's security question. StartedHandler sets
 * the in-progress flag, and Handler passes the Msg to TryRx.TryWithRetry. RequestHandler, the
 * MediatR handler for Msg, posts it as JSON to v2/webuser/securityquestion. The outcome becomes
 * Succeeded.Msg or Failed.Msg, and both reducers clear the in-progress flag. On success a notice
 * is shown, and a required update also switches the app root and requests account info. On failure
 * a RequestErrored.Msg is emitted.
 */
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using MediatR;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Security
{
    public static class UpdateSecurityQuestion
    {
        public class Msg : IMsg, IRequest
        {
            public int QuestionId { get; }
            public string Answer { get; }

            /// <summary>
            /// This is left out of the JSON body, so only QuestionId and Answer are posted; the
            /// flag is carried forward into Succeeded.Msg instead.
            /// </summary>
            [JsonIgnore]
            public bool IsRequired { get; }

            public Msg(int questionId, string answer, bool isRequired)
            {
                QuestionId = questionId;
                Answer = answer;
                IsRequired = isRequired;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// This reducer handles the same Msg that the Rx Handler picks up, and the flag it sets
            /// disables both commands in PasswordAndSecurityViewModel.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) =>
                current
                    .With(i => i.SecurityState.ChangingSecurityQuestion, true);
        }

        public class Handler : IRxHandler<AppState>
        {
            ITryRx TryRx { get; }

            public Handler(ITryRx tryRx) => TryRx = tryRx;

            /// <summary>
            /// Switch drops the result of an earlier attempt that is still pending when a newer Msg
            /// arrives, so only the latest request produces Succeeded.Msg or Failed.Msg; IsRequired
            /// is copied into the success message.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                => msgs
                .OfType<Msg>()
                .Select(msg => TryRx.TryWithRetry(msg)
                    .MapT(_ => (IMsg)new Succeeded.Msg(msg.IsRequired))
                    .IfErrorT(ex => new Failed.Msg(ex)))
                .Switch();
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public bool IsRequired { get; }
                public Msg(bool isRequired) => IsRequired = isRequired;
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // For a required update, the reducer clears the requirement flag, replaces
                    // NavMsgs with a SetAppRootMsg for MainFlyoutViewModel, and records
                    // DashboardViewModel as AppRoot.
                    if (msg.IsRequired)
                        current = current
                            .With(i => i.UserInfoState.SecurityQuestionRequired, false)
                            .With(i => i.NavMsgs, List<INavMsg>(new SetAppRootMsg(typeof(MainFlyoutViewModel))))
                            .With(i => i.AppConfigurationState.AppRoot, typeof(Dashboard.DashboardViewModel));

                    // This runs on both branches, so the busy flag is cleared whether or not the
                    // update was required.
                    return current
                        .With(i => i.SecurityState.ChangingSecurityQuestion, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                IDisplayMessages Alerter { get; }
                public RxHandler(IDisplayMessages alerter) => Alerter = alerter;

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                    => msgs
                    .OfType<Msg>()
                    .Select(msg =>
                    {
                        // The notification fires for every success. Only required updates go on to
                        // emit RetrieveAccountInfo.Msg; other updates return an empty sequence.
                        Alerter.Notify("Security question updated.", NotificationState.Success, 6);

                        return msg.IsRequired
                            ? Observable.Return<IMsg>(new AccountOverview.RetrieveAccountInfo.Msg(false))
                            : Observable.Empty<IMsg>();
                    }).Switch();
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }
                public Msg(Exception exception) => Exception = exception;
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.SecurityState.ChangingSecurityQuestion, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Each Failed.Msg maps directly to one RequestErrored.Msg that carries the
                /// exception and the user-facing text.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                    => msgs
                    .OfType<Msg>()
                    .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to update security question. Please try again.", "Request Failed"));
            }
        }

        public class RequestHandler : AsyncRequestHandler<Msg>
        {
            IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings) => HttpSettings = httpSettings;

            /// <summary>
            /// The request starts from HttpSettings' authenticated request, appends the three path
            /// segments and posts the serialized Msg. The cancellation token is passed through to
            /// PostJsonAsync.
            /// </summary>
            protected override Task Handle(Msg request, System.Threading.CancellationToken cancellationToken)
                => HttpSettings
                .GetAuthenticatedRequest()
                .AppendPathSegments("v2", "webuser", "securityquestion")
                .WithJsonContent()
                .PostJsonAsync(request, cancellationToken);
        }
    }
}
