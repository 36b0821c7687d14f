/*
 * Drives the start of an autopay setup through a Redux-style message flow. BeginAutoPaySession.Msg
 * sets a busy flag in AppState through StartedHandler, and it is also the MediatR request that
 * RequestHandler posts to the server. Handler passes each Msg to TryRx and turns the outcome into
 * a Succeeded or Failed message. Succeeded.Handler copies the chosen payment method and the
 * server's session data into PaymentAuthorizationState and queues navigation to the payment
 * submission screen, while Failed raises a RequestErrored message. SettingUpAutopay is set true on
 * start and cleared by either outcome handler.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using eBill.Models;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using static RaltaTix.Functional.Prelude;
using MediatR;

namespace eBill.ViewModels.AutoPay
{
    public static class BeginAutoPaySession
    {
        /// <summary>
        /// Carries the chosen autopay day and at most one payment method id; the same object is the
        /// JSON body that RequestHandler posts.
        /// </summary>
        public class Msg : IMsg, IRequest<BeginAutoPayResponse>
        {
            public int AutopayDay { get; }
            public string BankAccountId { get; }
            public string CreditCardId { get; }

            public Msg(int autopayDay, string creditCardId, string bankAccountId)
            {
                // Only the case where both ids are non-empty is rejected, so (15, "c1", null) is
                // accepted while (15, "c1", "b1") throws; both empty also passes and is later
                // treated as a bank account choice.
                if (!string.IsNullOrEmpty(bankAccountId) && !string.IsNullOrEmpty(creditCardId))
                {
                    throw new System.ArgumentException("Cannot set both bank account and credit card ids.");
                }
                AutopayDay = autopayDay;
                BankAccountId = bankAccountId;
                CreditCardId = creditCardId;
            }
        }

        /// <summary>
        /// Raises the busy flag as soon as the request message is dispatched, before any response
        /// arrives.
        /// </summary>
        public class StartedHandler : IMsgHandler<BeginAutoPaySession.Msg, AppState>
        {
            public AppState Handle(AppState current, BeginAutoPaySession.Msg msg)
            {
                return current
                    .With(i => i.AutoPayState.SettingUpAutopay, true);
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
                // Switch follows only the newest attempt, so if a second Msg arrives while an
                // earlier request is pending, the earlier result is dropped and its Succeeded or
                // Failed message never appears, leaving SettingUpAutopay to be cleared by the
                // newer one.
                return msgs.OfType<Msg>()
                    .Select(
                        msg => TryRx.TryWithRetry(msg)
                            .MapT<BeginAutoPayResponse, IMsg>(success => new Succeeded.Msg(success, msg.BankAccountId, msg.CreditCardId))
                            .IfErrorT(ex => new Failed.Msg(ex))
                    )
                    .Switch();
            }
        }

        public static class Succeeded
        {
            /// <summary>
            /// The ids from the original request are carried along because the response alone does
            /// not say which payment method was chosen.
            /// </summary>
            public class Msg : IMsg
            {
                public BeginAutoPayResponse Response {get;}
                public string BankAccountId { get; }
                public string CreditCardId { get; }

                public Msg(BeginAutoPayResponse response, string bankAccountId, string creditCardId)
                {
                    Response = response;
                    BankAccountId = bankAccountId;
                    CreditCardId = creditCardId;
                }
            }


            public class Handler : IMsgHandler<BeginAutoPaySession.Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // An empty card id selects the bank branch; the ids come from the request and
                    // must match an entry in PaymentMethods.
                    if (string.IsNullOrEmpty(msg.CreditCardId))
                    {
                        // First throws if the list has no account with this id, so the payment
                        // methods must already be loaded into AutoPayState before a session
                        // starts.
                        var bankAccount = current.AutoPayState.PaymentMethods.BankAccounts.First(b => b.BankAccountID == msg.BankAccountId);

                        // Card-only fields are cleared so values from an earlier card session do
                        // not remain next to the bank details.
                        current = current
                            .With(i => i.PaymentAuthorizationState.BankRoutingNumber, bankAccount.BankRoutingNumber)
                            .With(i => i.PaymentAuthorizationState.FinancialInstitution, bankAccount.BankName)
                            .With(i => i.PaymentAuthorizationState.CardExpirationDate, (System.DateTime?)null)
                            .With(i => i.PaymentAuthorizationState.CardZipCode, string.Empty);

                    }
                    else
                    {
                        // Same lookup rule as for bank accounts: a card id with no matching entry
                        // makes First throw.
                        var creditCard = current.AutoPayState.PaymentMethods.CreditCards.First(c => c.CreditCardID == msg.CreditCardId);

                        // The card type name fills FinancialInstitution, and the routing number is
                        // blanked so earlier bank details do not remain.
                        current = current
                            .With(i => i.PaymentAuthorizationState.CardExpirationDate, (System.DateTime?)creditCard.ExpireDate)
                            .With(i => i.PaymentAuthorizationState.CardZipCode, creditCard.ZipCode)
                            .With(i => i.PaymentAuthorizationState.FinancialInstitution, creditCard.CardType.ToString())
                            .With(i => i.PaymentAuthorizationState.BankRoutingNumber, string.Empty);

                    }

                    // Builds on the reassigned current, so the method fields written above are
                    // kept; PaymentDate and AutoRenewItems are reset, NavMsgs is replaced by a
                    // single push of the payment submission view model, and the busy flag is
                    // cleared last.
                    return current
                        .With(i => i.PaymentAuthorizationState.AutopayDay, msg.Response.AutomaticPaymentDay)
                        .With(i => i.PaymentAuthorizationState.CustomerName, msg.Response.CustomerName)
                        .With(i => i.PaymentAuthorizationState.WebUsername, msg.Response.WebUsername)
                        .With(i => i.PaymentAuthorizationState.AccountNumber, msg.Response.AccountNumber)
                        .With(i => i.PaymentAuthorizationState.PaymentCompany, msg.Response.PaymentCompany)
                        .With(i => i.PaymentAuthorizationState.PaymentDate, (System.DateTime?)null)
                        .With(i => i.PaymentAuthorizationState.AutoRenewItems, Lst<Models.Account.AutoRenewItem>.Empty)
                        .With(i => i.PaymentAuthorizationState.PaymentSessionID, msg.Response.PaymentSessionID)
                        .With(i => i.PaymentAuthorizationState.PaymentType, msg.Response.PaymentType)
                        .With(i => i.PaymentAuthorizationState.TermsAndConditions, msg.Response.TermsAndConditionsHTMLText)
                        .With(i => i.NavMsgs, List<INavMsg>(
                            new PushMsg(current.AppConfigurationState.AppRoot, typeof(Payments.SubmitPaymentViewModel), true))
                        )
                        .With(i => i.AutoPayState.SettingUpAutopay, false)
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
            /// Runs alongside Failed.Handler on the same message: this one turns the exception into
            /// a RequestErrored message with fixed text, while the reducer clears the busy flag.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<BeginAutoPaySession.Failed.Msg>()
                        .Select(
                            msg => new RequestErrored.Msg(msg.Exception, "Failed to begin payment session.", "Request Failed")
                        )
                        ;
                }
            }


            public class Handler : IMsgHandler<BeginAutoPaySession.Failed.Msg, AppState>
            {
                public AppState Handle(AppState current, BeginAutoPaySession.Failed.Msg msg)
                {
                    return current
                        .With(i => i.AutoPayState.SettingUpAutopay, false)
                        ;
                }
            }
        }


        public class RequestHandler : IRequestHandler<BeginAutoPaySession.Msg, BeginAutoPayResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }


            public Task<BeginAutoPayResponse> Handle(BeginAutoPaySession.Msg request, CancellationToken cancellationToken)
            {
                // Posts the Msg as JSON to v2/payment/autopay on the authenticated base request
                // and reads the whole response body before parsing it as a BeginAutoPayResponse;
                // the cancellation token is passed into the HTTP call.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", "autopay")
                    .WithJsonAccept()
                    .PostJsonAsync(request, cancellationToken: cancellationToken, completionOption: HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<BeginAutoPayResponse>()
                    ;
            }
        }
    }
}
