/*
 * Drives account creation through a Redux-style message flow. Dispatching a CreateAccount.Msg
 * first sets LoginState.RegisteringAccount through StartedHandler, while Handler turns the same
 * message into a call whose CreateUserStatus result becomes a Succeeded or a Failed message. Each
 * outcome has a state handler that clears the registering flag and an Rx handler that shows an
 * alert or an error, and success also queues navigation out of registration. The Msg type is also
 * a MediatR request, which RequestHandler answers with an HTTP POST.
 */
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using System;
using System.Threading.Tasks;
using MediatR;
using eBill.ViewModels.AccountRegistration;
using System.Reactive.Linq;
using eBill.Models.Registration;
using eBill.ViewModels.Extensions;
using eBill.Models;
using Flurl.Http;

namespace eBill.ViewModels.AccountRegistration
{
    public static class CreateAccount
    {
        /// <summary>
        /// Serves both as the store message and as the JSON body that RequestHandler posts.
        /// </summary>
        public class Msg : IMsg, IRequest<CreateUserStatus>
        {
            public string Email { get; }
            public string Password { get; }
            public string SecurityQuestionId { get; }
            public string SecurityAnswer { get; }
            public string InvoiceNumber { get; }
            public string PhoneNumber { get; }
            public string ActivationCode { get; }

            public Msg(string email, string password, string securityQuestionId, string securityAnswer, string invoiceNumber = "", string phoneNumber = "", string activationCode = "")
            {
                Email = email;
                Password = password;
                SecurityQuestionId = securityQuestionId;
                SecurityAnswer = securityAnswer;
                // The optional values default to empty strings, but an empty or null value is
                // stored as null, so an omitted invoice number is posted as null rather than as
                // "".
                InvoiceNumber = string.IsNullOrEmpty(invoiceNumber) ? null : invoiceNumber;
                PhoneNumber = string.IsNullOrEmpty(phoneNumber) ? null : phoneNumber;
                ActivationCode = string.IsNullOrEmpty(activationCode) ? null : activationCode;
            }
        }

        /// <summary>
        /// Handles the same Msg as Handler and marks registration as in progress, which the view
        /// uses to disable its register command.
        /// </summary>
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) =>
                current.With(i => i.LoginState.RegisteringAccount, true);
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx) => TryRx = tryRx;

            /// <summary>
            /// Only Success maps to Succeeded, and every other status maps to Failed. An error from
            /// the call maps to Failed carrying the exception. Switch drops the pending result of
            /// an earlier Msg once a newer one arrives, so only the latest attempt reports back.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs.OfType<Msg>()
                    .Select(msg => TryRx.TryWithRetry(msg)
                        .MapT(result =>
                        {
                            if (result == CreateUserStatus.Success)
                                return (IMsg)new Succeeded.Msg();
                            return new Failed.Msg(result);
                        })
                        .IfErrorT(e => new Failed.Msg(e)))
                    .Switch();
        }

        public static class Succeeded
        {
            public class Msg : IMsg { }

            public class RxHandler : IRxHandler<AppState>
            {
                private const string Alert = "A verification email should have been sent. Please check the email and then login.";
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(msg => Observable.Return(new ShowAlert.Msg(Alert, "Registration Success")))
                        .Switch();
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                /// <summary>
                /// Clears the flag and replaces NavMsgs with two messages against the app root:
                /// remove the RegisterAccountViewModel page, then pop.
                /// </summary>
                public AppState Handle(AppState current, Msg msg) => 
                    current.With(i => i.LoginState.RegisteringAccount, false)
                        .With(
                            i => i.NavMsgs,
                            List(
                                (INavMsg)new RemoveMsg(current.AppConfigurationState.AppRoot, typeof(RegisterAccountViewModel)),
                                new PopMsg(current.AppConfigurationState.AppRoot)
                            )
                        );                        
            }
        }

        public static class Failed
        {
            /// <summary>
            /// Holds either a status or an exception. Each constructor sets only one of them, and
            /// the Rx handler tells the two cases apart by Status.HasValue.
            /// </summary>
            public class Msg : IMsg
            {
                public CreateUserStatus? Status { get; }
                public Exception Exception { get; }

                public Msg(Exception exception) => Exception = exception;
                public Msg(CreateUserStatus status) => Status = status;
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(msg =>
                        {
                            // No status means the call threw, so the exception goes to
                            // RequestErrored with a generic text. Otherwise ToFailureReason turns
                            // the status into the alert text.
                            if (!msg.Status.HasValue)
                                return Observable.Return(new RequestErrored.Msg(msg.Exception, "Failed to create account. Please try again.", "Request Failed"));
                            return Observable.Return((IMsg)new ShowAlert.Msg(msg.Status.Value.ToFailureReason(), "Request Failed"));
                        })
                        .Switch();
            }

            /// <summary>
            /// Clears the registering flag for both kinds of failure, so the register command can
            /// be used again.
            /// </summary>
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg) =>
                    current.With(i => i.LoginState.RegisteringAccount, false);
            }
        }

        public class RequestHandler : IRequestHandler<Msg, CreateUserStatus>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings) => HttpSettings = httpSettings;

            /// <summary>
            /// Posts the whole Msg as JSON to registration/create on an anonymous request with an
            /// API key header, then reads only the Status field of the JSON reply.
            /// </summary>
            public Task<CreateUserStatus> Handle(Msg request, System.Threading.CancellationToken cancellationToken) =>
                HttpSettings.GetAnonymousRequest()
                    .AppendPathSegments("registration", "create")
                    .WithJsonAccept()
                    .WithJsonContent()
                    .WithHeader("IS-ApiKey", "YOUR_REGISTRATION_API_KEY")
                    .PostJsonAsync(request, cancellationToken)
                    .ReceiveJson<Response>()
                    .Map(response => response.Status);

            /// <summary>
            /// Mirrors only the one field of the reply body that is used.
            /// </summary>
            private class Response
            {
                public CreateUserStatus Status { get; set; }
            }
        }
    }
}
