/*
 * Runs a sign-in through the store. Dispatching Msg sets LoginState.SigningIn through
 * StartedHandler. Handler then sends the same Msg through TryRx as a request, and RequestHandler
 * posts it to the security endpoint. The returned token is turned into Succeeded.Msg, or into
 * Failed.Msg when the token is null or empty or an error occurs. Both outcome reducers clear
 * SigningIn. The Succeeded path then saves the token, loads account info and shows the main app,
 * while the Failed path raises a RequestErrored alert.
 */
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.AccountOverview;
using IS.Essentials;
using static eBill.ViewModels.Login.AttemptLogin.Failed;
using static eBill.ViewModels.Login.AttemptLogin.Succeeded;
using static eBill.ViewModels.Login.Logout;

namespace eBill.ViewModels.Login
{
    public static class AttemptLogin
    {
        /// <summary>
        /// Serves both as a dispatched store message and as a MediatR request answered with a token
        /// string; RequestHandler posts it as the JSON body, so its public Username and Password
        /// properties form the payload.
        /// </summary>
        public class Msg : IMsg, IRequest<string>
        {
            public string Username { get; }

            public string Password { get; }

            public Msg(string username, string password)
            {
                this.Username = username;
                this.Password = password;
            }
        }

        /// <summary>
        /// Reducer that turns SigningIn on as soon as an attempt is dispatched; only the Succeeded
        /// and Failed reducers turn it back off.
        /// </summary>
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) =>
                current.With(i => i.LoginState.SigningIn, true);
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                this.TryRx = tryRx;
            }

            /// <summary>
            /// Each attempt becomes an inner observable, and Switch drops an older attempt's result
            /// once a newer one arrives, so only the latest attempt yields Succeeded or Failed.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs.OfType<Msg>()
                    .Select(msg => TryRx.TryWithRetry<string>(msg)
                                        .MapT(token =>
                                        {
                                            // A token that is null or empty counts as a failure
                                            // even though no exception was thrown, so Failed.Msg
                                            // is built without one.
                                            var result = string.IsNullOrEmpty(token)
                                                            ? new Failed.Msg()
                                                            : new Succeeded.Msg(token) as IMsg;
                                            return result;
                                        })
                                        .IfErrorT(e => new Failed.Msg(e) as IMsg))
                    .Switch();
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public string Token { get; }

                public Msg(string token)
                {
                    this.Token = token;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                /// <summary>
                /// Stores the token in UserInfoState and ends the signing-in state in one
                /// reduction.
                /// </summary>
                public AppState Handle(AppState current, Msg msg) =>
                    current.With(i => i.UserInfoState.Token, msg.Token)
                           .With(i => i.LoginState.SigningIn, false);
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Fans one Succeeded message out into three follow-up messages, emitted in this
                /// order: save the token, fetch account info without navigating, then show the main
                /// app.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(msg => Prelude.List<IMsg>(new SaveLoginInfo.Msg(msg.Token),
                                                  new RetrieveAccountInfo.Msg(shouldNavigate: false),
                                                  new Initialization.ShowMainApp.Msg()))
                        .SelectMany(i=>i);
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                /// <summary>
                /// Exception stays null when the failure came from an empty token rather than an
                /// error.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    this.Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg) =>
                    current.With(i => i.LoginState.SigningIn, false);
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Converts every failure into a generic sign-in error alert, passing along the
                /// exception, which may be null.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(msg => new eBill.ViewModels.Utilities.RequestErrored.Msg(msg.Exception, "Failed to sign in. Please try again.", "Request Failed"));
            }
        }
        
        public class RequestHandler : IRequestHandler<Msg, string>
        {
            private IHttpSettings Settings { get; }

            public RequestHandler(IHttpSettings settings)
            {
                this.Settings = settings;
            }

            public async Task<string> Handle(Msg request, CancellationToken cancellationToken)
            {
                // Uses an anonymous request because no token exists yet; it posts to v2/security
                // and deserializes the response body into ApiToken.
                var result = await Settings.GetAnonymousRequest()
                                   .AppendPathSegments("v2", "security")
                                   .WithJsonAccept()
                                   .PostJsonAsync(request, cancellationToken)
                                   .ReceiveJson<ApiToken>();

                // Only AuthKey is read from the response; a null value here leads Handler to
                // report a failure.
                return result.AuthKey;
            }

            private class ApiToken
            {
                public string AuthKey { get; set; }
            }
        }
    }
}
