/*
 * Fetches the security questions used during account registration and stores them in
 * SecurityState. Msg makes StartedHandler set LoadingSecurityQuestions, and Handler runs the
 * request through TryRx.TryWithRetry. It maps the result to Succeeded.Msg, carrying the questions
 * as a frozen Lst, or to Failed.Msg. Succeeded stores the list and clears the flag. Failed clears
 * the flag and is turned into a RequestErrored message. RequestHandler performs an anonymous GET
 * that carries an API key header.
 */
using eBill.Models.Account;
using eBill.Models.Registration;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using MediatR;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Redux = RaltaTix.Redux;

namespace eBill.ViewModels.AccountRegistration
{
    public static class LoadSecurityQuestions
    {
        public class Msg : Redux.IMsg, IRequest<LoadSecurityQuestionResult>
        { }

        public class StartedHandler : Redux.IMsgHandler<Msg, ReduxStates.AppState>
        {
            public ReduxStates.AppState Handle(ReduxStates.AppState current, Msg msg) => current
                .With(i => i.SecurityState.LoadingSecurityQuestions, true);
        }

        public class Handler : Redux.IRxHandler<ReduxStates.AppState>
        {
            ITryRx TryRx { get; }
            public Handler(ITryRx tryRx) => TryRx = tryRx;
            /// <summary>
            /// Select yields one inner observable per Msg, and Switch listens only to the newest
            /// one. If Msg is sent again before the first load finishes, the older result is
            /// dropped, and the newest load alone updates the list and clears the loading flag.
            /// Questions are passed through Freeze to build the Lst that Succeeded.Msg carries.
            /// </summary>
            public IObservable<Redux.IMsg> Handle(IObservable<Redux.IMsg> msgs, IObservable<ReduxStates.AppState> states) =>
                msgs.OfType<Msg>()
                    .Select(msg => TryRx.TryWithRetry(msg)
                        .MapT(result => new Succeeded.Msg(result.Questions.Freeze()) as Redux.IMsg)
                        .IfErrorT(e => new Failed.Msg(e) as Redux.IMsg))
                    .Switch();
        }

        public static class Succeeded
        {
            public class Msg : Redux.IMsg
            {
                public Lst<SecurityQuestion> SecurityQuestions { get; }
                public Msg(Lst<SecurityQuestion> securityQuestions) => SecurityQuestions = securityQuestions;
            }

            public class Handler : Redux.IMsgHandler<Succeeded.Msg, ReduxStates.AppState>
            {
                /// <summary>
                /// Both updates are chained into one returned state, so the list and the cleared
                /// flag show up together.
                /// </summary>
                public ReduxStates.AppState Handle(ReduxStates.AppState current, Succeeded.Msg msg) => current
                    .With(i => i.SecurityState.SecurityQuestions, msg.SecurityQuestions)
                    .With(i => i.SecurityState.LoadingSecurityQuestions, false);
            }
        }

        public static class Failed
        {
            public class Msg : Redux.IMsg
            {
                public Exception Exception { get; }
                public Msg(Exception exception) => Exception = exception;
            }

            public class RxHandler : Redux.IRxHandler<ReduxStates.AppState>
            {
                public IObservable<Redux.IMsg> Handle(IObservable<Redux.IMsg> msgs, IObservable<ReduxStates.AppState> states) => msgs.OfType<Msg>()
                    .Select(msg => new Utilities.RequestErrored.Msg(msg.Exception, $"Failed to load Security Questions, please retry") as Redux.IMsg);
            }

            public class Handler : Redux.IMsgHandler<Failed.Msg, ReduxStates.AppState>
            {
                /// <summary>
                /// Only the flag is reset here, so any questions loaded earlier stay in state after
                /// a failure.
                /// </summary>
                public ReduxStates.AppState Handle(ReduxStates.AppState current, Msg msg) => current
                    .With(i => i.SecurityState.LoadingSecurityQuestions, false);
            }
        }

        public class RequestHandler : IRequestHandler<Msg, LoadSecurityQuestionResult>
        {
            IHttpSettings HttpSettings { get; }
            public RequestHandler(IHttpSettings httpSettings) => HttpSettings = httpSettings;

            /// <summary>
            /// Uses the anonymous request, not the authenticated one, plus an API key header and a
            /// JSON Accept header. The response is deserialized into LoadSecurityQuestionResult,
            /// and Handler reads its Questions. Cancellation or a non-success status ends the task
            /// with an exception.
            /// </summary>
            public Task<LoadSecurityQuestionResult> Handle(Msg request, CancellationToken cancellationToken) => HttpSettings.GetAnonymousRequest()
                .AppendPathSegments("Registration", "SecurityQuestions")
                .WithHeader("IS-ApiKey", "YOUR_API_KEY")
                .WithJsonAccept()
                .GetJsonAsync<LoadSecurityQuestionResult>(cancellationToken);
        }
    }
}
