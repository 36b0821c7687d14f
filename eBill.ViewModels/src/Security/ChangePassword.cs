/*
 * Runs a password change as a Redux flow. Dispatching ChangePassword.Msg sets the ChangingPassword
 * flag through StartedHandler, while Handler hands the same message to TryRx. The message doubles
 * as a MediatR request, and RequestHandler posts it to the server. A response becomes
 * Succeeded.Msg and an error becomes Failed.Msg; each has a reducer that clears ChangingPassword
 * and an Rx handler for side effects. IsRequired travels from the first message into Succeeded.Msg
 * and decides whether the app is also moved back to its main screens.
 */
using eBill.Models;
using eBill.ViewModels.AccountOverview;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Redux;
using MediatR;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RaltaTix.Functional;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation;
using Msgs = IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.Security
{
    public static class ChangePassword
    {
        public class Msg : IMsg, IRequest<ChangePasswordResponse>
        {
            public string OldPassword { get; }
            public string NewPassword { get; }
            /// <summary>
            /// This flag is kept out of the posted JSON, so the server body carries only
            /// OldPassword and NewPassword; it matters only on the client.
            /// </summary>
            [JsonIgnore]
            public bool IsRequired { get; }

            public Msg(string oldPassword, string newPassword, bool isRequired)
            {
                OldPassword = oldPassword;
                NewPassword = newPassword;
                IsRequired = isRequired;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Marks the request as in flight. The Succeeded and Failed reducers both reset
                // this flag, so it is true only between dispatch and outcome.
                return current.With(i => i.SecurityState.ChangingPassword, true);
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// Each message becomes an inner observable that yields one outcome message. Switch
            /// follows only the latest one, so if the user submits again before a reply arrives,
            /// the earlier attempt's outcome is dropped.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return msgs.OfType<Msg>()
                    .Select(msg =>
                    {
                        return TryRx.TryWithRetry(msg)
                            .MapT(response => (IMsg)new Succeeded.Msg(response, msg.IsRequired))
                            .IfErrorT(ex => (IMsg)new Failed.Msg(ex));
                    })
                    .Switch();
            }
        }

        public class RequestHandler : IRequestHandler<Msg, ChangePasswordResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<ChangePasswordResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // Adds v2/webuser/password to the authenticated base request and posts the whole
                // message as JSON, then reads the reply body as ChangePasswordResponse; the
                // cancellation token flows into the post.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "webuser", "password")
                    .WithJsonContent()
                    .PostJsonAsync(request, cancellationToken)
                    .ReceiveJson<ChangePasswordResponse>();
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public ChangePasswordResponse Response { get; }
                public bool IsRequired { get; }

                public Msg(ChangePasswordResponse response, bool isRequired)
                {
                    Response = response;
                    IsRequired = isRequired;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Only for a forced change: clearing PasswordResetRequired, replacing the
                    // navigation queue with a single SetAppRootMsg for MainFlyoutViewModel and
                    // recording Dashboard as the app root together move the user off the reset
                    // screen.
                    if (msg.IsRequired)
                    {
                        current = current.With(i => i.UserInfoState.PasswordResetRequired, false)
                            .With(i => i.NavMsgs, List<INavMsg>(new Msgs.SetAppRootMsg(typeof(MainFlyoutViewModel))))
                            .With(i => i.AppConfigurationState.AppRoot,typeof(eBill.ViewModels.Dashboard.DashboardViewModel));
                    }

                    // Runs for every success, and the new AuthKey replaces the stored token. For
                    // example, with IsRequired false only these two fields change.
                    return current.With(i => i.SecurityState.ChangingPassword, false)
                        .With(i => i.UserInfoState.Token, msg.Response.AuthKey);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                private IDisplayMessages Alerter { get; }

                public RxHandler(IDisplayMessages alerter, IS.Essentials.ISecureStorage storage)
                {
                    Alerter = alerter;
                }

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<Msg>()
                        .Select(msg =>
                        {
                            // The alert fires as a side effect inside Select, once per success
                            // message, before any follow-up message is emitted.
                            Alerter.Notify("Password changed.", NotificationState.Success, 6d);
                            // For a forced change this emits RetrieveAccountInfo(false) and then
                            // SaveLoginInfo with the new key; otherwise it emits only
                            // SaveLoginInfo. SelectMany merges these sequences without dropping
                            // earlier ones.
                            return (msg.IsRequired ? Observable.Return(new RetrieveAccountInfo.Msg(false)) : Observable.Empty<IMsg>())
                                .Append(new SaveLoginInfo.Msg(msg.Response.AuthKey));
                        })
                        .SelectMany(i => i);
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

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Clears only the in-flight flag; the token and navigation stay as they were,
                    // so the user can retry.
                    return current.With(i => i.SecurityState.ChangingPassword, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<Msg>()
                        .Select(msg =>
                        {
                            // Turns the exception into a RequestErrored message with a fixed text
                            // and title, and the exception rides along for that message's handler.
                            return new Utilities.RequestErrored.Msg(
                                msg.Exception,
                                "Failed to change password. Please try again.",
                                "Request Failed");
                        });
                }
            }
        }
    }
}
