/*
 * Starts a one-time payment session through a chain of store messages. Dispatching Msg sets a
 * starting flag, and the Rx handler passes the same message to TryRx.TryWithRetry. Msg is also a
 * MediatR request, whose handler, RequestHandler, posts it to the one-time payment endpoint. The
 * outcome becomes a Succeeded or Failed message. Succeeded fills the payment-authorization state
 * from the chosen payment method and the response, clears the flag and queues navigation to the
 * submit-payment screen; Failed clears the flag and raises a request-error message.
 */
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Utilities;
using JetBrains.Annotations;
using MediatR;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using IS.Redux.Navigation.Navigation.Msgs;
using eBill.ViewModels.Extensions;
using IS.Redux.Navigation.Navigation;
using System;
using System.Linq;

namespace eBill.ViewModels.Payments
{
    [UsedImplicitly]
    public static class BeginBillpaySession
    {
        public class Msg : IMsg, IRequest<BeginPaymentResponse>
        {
            public decimal Amount { get; }
            public string BankAccountId { get; }
            public string CreditCardId { get; }

            public Msg(decimal amount, string bankAccountId = "", string creditCardId = "")
            {
                Amount = amount;
                // Empty ids are stored as null, so Msg(10m, "", "c1") keeps only the card id.
                // Passing two non-empty ids throws, which guarantees at most one payment method
                // per session.
                BankAccountId = string.IsNullOrEmpty(bankAccountId) ? null : bankAccountId;
                CreditCardId = string.IsNullOrEmpty(creditCardId) ? null : creditCardId;

                if (!string.IsNullOrEmpty(BankAccountId) && !string.IsNullOrEmpty(CreditCardId))
                    throw new ArgumentException("Cannot set both bank account and credit card ids.");
            }
        }

        [UsedImplicitly]
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// Raising the flag lets the UI show progress until Succeeded or Failed lowers it
            /// again.
            /// </summary>
            public AppState Handle(AppState current, Msg msg)
            {
                return current
                    .With(i => i.PaymentState.StartingPaymentSession, true);
            }
        }

        [UsedImplicitly]
        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // Each message starts its own retried request, and its success or error is mapped
                // to a follow-up message. Switch drops the earlier inner stream when a newer Msg
                // arrives, so only the latest request's result reaches the store.
                return msgs.OfType<Msg>()
                    .Select(msg => TryRx.TryWithRetry(msg)
                        .MapT(response => (IMsg) new Succeeded.Msg(msg.CreditCardId, msg.BankAccountId, response))
                        .IfErrorT(ex => new Failed.Msg(ex)))
                    .Switch();
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public string CreditCardId { get; }
                public string BankAccountId { get; }
                public BeginPaymentResponse Response { get; }

                public Msg(string creditCardId, string bankAccountId, BeginPaymentResponse response)
                {
                    CreditCardId = creditCardId;
                    BankAccountId = bankAccountId;
                    Response = response;
                }
            }

            [UsedImplicitly]
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // A missing card id means the bank account id is used. First throws if that id
                    // is not among the loaded bank accounts. Card-only fields are blanked so that
                    // values from an earlier session do not remain.
                    if (string.IsNullOrEmpty(msg.CreditCardId))
                    {
                        var bankAccount = current.PaymentState.PaymentMethods.BankAccounts.First(b => b.BankAccountID == msg.BankAccountId);
                        current = current
                            .With(i => i.PaymentAuthorizationState.BankRoutingNumber, bankAccount.BankRoutingNumber)
                            .With(i => i.PaymentAuthorizationState.FinancialInstitution, bankAccount.BankName)
                            .With(i => i.PaymentAuthorizationState.CardExpirationDate, default(DateTime?))
                            .With(i => i.PaymentAuthorizationState.CardZipCode, string.Empty);
                    }
                    else
                    {
                        var creditCard = current.PaymentState.PaymentMethods.CreditCards.First(c => c.CreditCardID == msg.CreditCardId);
                        current = current
                            .With(i => i.PaymentAuthorizationState.CardExpirationDate, (DateTime?)creditCard.ExpireDate)
                            .With(i => i.PaymentAuthorizationState.CardZipCode, creditCard.ZipCode)
                            .With(i => i.PaymentAuthorizationState.FinancialInstitution, creditCard.CardType.ToString())
                            .With(i => i.PaymentAuthorizationState.BankRoutingNumber, string.Empty);
                    }

                    // All remaining fields come from the server response. Auto-renew items and the
                    // autopay day are reset, and NavMsgs is replaced with a single push of the
                    // submit-payment screen at the app root.
                    return current
                        .With(i => i.PaymentState.StartingPaymentSession, false)
                        .With(i => i.PaymentAuthorizationState.PriorBalance, msg.Response.BalanceBeforePayment)
                        .With(i => i.PaymentAuthorizationState.NewBalance, msg.Response.BalanceAfterPayment)
                        .With(i => i.PaymentAuthorizationState.PaymentAmount, msg.Response.PaymentAmount)
                        .With(i => i.PaymentAuthorizationState.PendingPayments, msg.Response.PendingPayments)
                        .With(i => i.PaymentAuthorizationState.CustomerName, msg.Response.CustomerName)
                        .With(i => i.PaymentAuthorizationState.WebUsername, msg.Response.WebUsername)
                        .With(i => i.PaymentAuthorizationState.AccountNumber, msg.Response.AccountNumber)
                        .With(i => i.PaymentAuthorizationState.PaymentCompany, msg.Response.PaymentCompany)
                        .With(i => i.PaymentAuthorizationState.PaymentDate, (DateTime?)msg.Response.PaymentDate)
                        .With(i => i.PaymentAuthorizationState.PaymentSessionID, msg.Response.PaymentSessionID)
                        .With(i => i.PaymentAuthorizationState.PaymentType, msg.Response.PaymentType)
                        .With(i => i.PaymentAuthorizationState.TermsAndConditions, msg.Response.TermsAndConditionsHTMLText)
                        .With(i => i.PaymentAuthorizationState.AutoRenewItems, Lst<Models.Account.AutoRenewItem>.Empty)
                        .With(i => i.PaymentAuthorizationState.AutopayDay, 0)
                        .With(i => i.NavMsgs, Prelude.List(
                            (INavMsg) new PushMsg(current.AppConfigurationState.AppRoot, typeof(SubmitPaymentViewModel), true)));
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

            [UsedImplicitly]
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Only the flag is cleared here; the user-facing error comes from RxHandler
                    // below.
                    return current
                        .With(i => i.PaymentState.StartingPaymentSession, false);
                }
            }

            [UsedImplicitly]
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // Each failure is mapped to exactly one RequestErrored message carrying the
                    // original exception and fixed title text.
                    return msgs.OfType<Msg>()
                        .Select(msg => Observable.Return(new Utilities.RequestErrored.Msg(msg.Exception, "Failed to begin payment session.", "Request Failed")))
                        .Switch();
                }
            }
        }

        [UsedImplicitly]
        public class RequestHandler : IRequestHandler<Msg, BeginPaymentResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<BeginPaymentResponse> Handle(Msg request, CancellationToken cancellationToken)
            {
                // The message's own properties (amount and the one non-null id) form the JSON
                // body. The response is deserialized into BeginPaymentResponse, and the
                // cancellation token is passed through to the HTTP call.
                return HttpSettings.GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", "onetime")
                    .WithJsonAccept()
                    .PostJsonAsync(request, cancellationToken)
                    .ReceiveJson<BeginPaymentResponse>();
            }
        }
    }
}
