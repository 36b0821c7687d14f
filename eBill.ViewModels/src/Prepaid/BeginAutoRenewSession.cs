/*
 * Starts a prepaid auto-renew payment session for one chosen bank account or credit card, then
 * moves the app to the payment submission screen. StartedHandler reduces a Msg by raising
 * PrepaidState.SettingUpAutoRenew. Handler also picks up the same Msg and sends it through TryRx
 * to RequestHandler's POST. The result comes back as Succeeded.Msg or Failed.Msg, and each has a
 * reducer that lowers the flag; a failure is also turned into a RequestErrored.Msg for display.
 * The Succeeded reducer looks up the chosen method in PrepaidState.PaymentMethods, so those must
 * already be loaded.
 */
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Navigation = IS.Redux.Navigation.Navigation;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;
using static eBill.ViewModels.Utilities.RequestErrored;

namespace eBill.ViewModels.Prepaid
{
	public static class BeginAutoRenewSession
	{
		/// <summary>
		/// RequestHandler posts this object itself as the JSON body, so its public properties form
		/// the request payload.
		/// </summary>
		public class Msg : IMsg, IRequest<BeginAutoRenewResponse>
		{
			public string BankAccountId { get; }
			public string CreditCardId { get; }
			public IEnumerable<int> ServiceIds { set; get; }

            public Msg(string creditCardId, string bankAccountId, IEnumerable<int> serviceIds)
			{
                // Only one payment method may be named. Passing both ids empty is not rejected
                // here; the Succeeded reducer then takes the bank-account branch.
                if(!string.IsNullOrEmpty(bankAccountId) && !string.IsNullOrEmpty(creditCardId))
                {
                    throw new ArgumentException("Cannot set both bank account and credit card ids.");
                }

                BankAccountId = bankAccountId;
				ServiceIds = serviceIds;
                CreditCardId = creditCardId;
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
			/// SelectMany lets every request run to completion, so two quick Msgs each produce
			/// their own Succeeded or Failed result. The ids are carried from the request into
			/// Succeeded.Msg so the reducer can find the chosen method.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
			{
				return msgs
					.OfType<Msg>()
					.SelectMany(msg => TryRx.TryWithRetry<BeginAutoRenewResponse>(msg)
						.MapT(response => new Succeeded.Msg(response, msg.BankAccountId, msg.CreditCardId) as IMsg)
						.IfErrorT(ex => new Failed.Msg(ex) as IMsg));
			}
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
			{
				return current
					.With(i => i.PrepaidState.SettingUpAutoRenew, true);
			}
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public BeginAutoRenewResponse Response { get; }
				public string BankAccountId { get; }
				public string CreditCardId { get; }
				public Msg(BeginAutoRenewResponse response, string bankAccountId, string creditCardId)
				{
					Response = response;
					BankAccountId = bankAccountId;
					CreditCardId = creditCardId;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
                    // An empty CreditCardId selects the bank path. First throws
                    // InvalidOperationException when no loaded method has the given id.
                    if(string.IsNullOrEmpty(msg.CreditCardId))
                    {
                        var bankAccount = current.PrepaidState.PaymentMethods.BankAccounts
                            .First(b => b.BankAccountID == msg.BankAccountId);
                        // Card-only fields are cleared so that values left from an earlier card
                        // session don't appear beside a bank account. The else branch does the
                        // same for the bank routing number.
                        current = current
                            .With(i => i.PaymentAuthorizationState.BankRoutingNumber, bankAccount.BankRoutingNumber)
                            .With(i => i.PaymentAuthorizationState.FinancialInstitution, bankAccount.BankName)
                            .With(i => i.PaymentAuthorizationState.CardExpirationDate, (DateTime?)null)
                            .With(i => i.PaymentAuthorizationState.CardZipCode, string.Empty);
                    }
                    else
                    {
                        var creditCard = current.PrepaidState.PaymentMethods.CreditCards
                            .First(c => c.CreditCardID == msg.CreditCardId);

                        current = current
                            .With(i => i.PaymentAuthorizationState.CardExpirationDate, (DateTime?)creditCard.ExpireDate)
                            .With(i => i.PaymentAuthorizationState.CardZipCode, creditCard.ZipCode)
                            .With(i => i.PaymentAuthorizationState.FinancialInstitution, creditCard.CardType.ToString())
                            .With(i => i.PaymentAuthorizationState.BankRoutingNumber, string.Empty);
                    }
                    // PaymentDate and AutopayDay are reset instead of kept from a prior session.
                    // NavMsgs is replaced, not appended to, with a single push of
                    // SubmitPaymentViewModel on the app root. The busy flag is cleared in the same
                    // new state.
                    return current
						.With(i => i.PaymentAuthorizationState.CustomerName, msg.Response.CustomerName)
						.With(i => i.PaymentAuthorizationState.WebUsername, msg.Response.WebUsername)
						.With(i => i.PaymentAuthorizationState.AccountNumber, msg.Response.AccountNumber)
						.With(i => i.PaymentAuthorizationState.PaymentCompany, msg.Response.PaymentCompany)
						.With(i => i.PaymentAuthorizationState.PaymentDate, (DateTime?)null)
						.With(i => i.PaymentAuthorizationState.PaymentSessionID, msg.Response.PaymentSessionID)
						.With(i => i.PaymentAuthorizationState.PaymentType, msg.Response.PaymentType)
						.With(i => i.PaymentAuthorizationState.TermsAndConditions, msg.Response.TermsAndConditionsHTMLText)
						.With(i => i.PaymentAuthorizationState.AutoRenewItems, msg.Response.AutoRenewItems.Freeze())
						.With(i => i.PaymentAuthorizationState.AutopayDay, 0)
						.With(i => i.NavMsgs, List<Navigation.INavMsg>(new Navigation.Msgs.PushMsg(current.AppConfigurationState.AppRoot, typeof(Payments.SubmitPaymentViewModel), true)))
						.With(i => i.PrepaidState.SettingUpAutoRenew, false);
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

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				{
					// Maps each failure to the shared RequestErrored message with fixed text and
					// title; the Handler below only resets the busy flag.
					return msgs
						.OfType<Failed.Msg>()
						.Select(msg => new Utilities.RequestErrored.Msg(msg.Exception, "Failed to begin payment session.", "Request Failed"));
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					return current
						.With(i => i.PrepaidState.SettingUpAutoRenew, false);
				}
			}
		}

		public class RequestHandler : IRequestHandler<Msg, BeginAutoRenewResponse>
		{
			private IHttpSettings HttpSettings { get; }
			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			public Task<BeginAutoRenewResponse> Handle(Msg request, CancellationToken cancellationToken)
			{
				// POSTs the Msg to v2/payment/autorenew on the authenticated base request and
				// deserializes the JSON reply; a failed call faults the returned task.
				return HttpSettings.GetAuthenticatedRequest()
					.AppendPathSegments("v2", "payment", "autorenew")
					.WithJsonAccept()
					.PostJsonAsync(request, cancellationToken)
					.ReceiveJson<BeginAutoRenewResponse>();
			}
		}
	}
}
