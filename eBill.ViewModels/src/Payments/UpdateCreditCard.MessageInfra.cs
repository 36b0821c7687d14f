/*
 * Runs a credit-card update as a chain of store messages. Dispatching Msg sets the updating flag
 * through StartedHandler, while Handler sends the same Msg as a request, and RequestHandler PUTs
 * it as JSON to the card's endpoint. The result comes back as Succeeded.Msg or Failed.Msg, and
 * both clear the flag. Success also pops navigation to the app root, alerts the user and asks for
 * payment methods to reload, while failure is forwarded as a RequestErrored message.
 */
using Flurl.Http;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using Serilog;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Payments {
	public static class UpdateCreditCard {

		/// <summary>
		/// Serves both as the store message that starts the update and as the request body, so
		/// every property, CVV included, is serialized into the PUT.
		/// </summary>
		public class Msg : IMsg, IRequest {

			public string CreditCardID { get; }
			public string NameOnCard { get; }
			public DateTime ExpireDate { get; }
			public string StreetAddress { get; }
			public string ZipCode { get; }
			public string CVV { get; }

			public Msg(string creditCardId, string nameOnCard, DateTime expireDate, string streetAddress, string zipCode, string cvv) {
				CreditCardID = creditCardId;
				NameOnCard = nameOnCard;
				ExpireDate = expireDate;
				StreetAddress = streetAddress;
				ZipCode = zipCode;
				CVV = cvv;
			}
		}

		public class StartedHandler : IMsgHandler<Msg, AppState> {
			public AppState Handle(AppState current, Msg msg) {
				return current
				.With(i => i.PaymentMethodsState.UpdatingPaymentMethod, true);
			}
		}

		public class Handler : IRxHandler<AppState> {
			private ITryRx TryRx { get; }

			public Handler(ITryRx tryRx) {
				TryRx = tryRx;
			}

			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) {
				// Switch follows only the newest Msg: if another arrives before the earlier
				// request finishes, the earlier one's Succeeded or Failed message is no longer
				// forwarded.
				return msgs.OfType<Msg>()
				.Select(
					msg => TryRx.TryWithRetry((IRequest<Unit>)msg)
					.MapT(
						success => (IMsg)new Succeeded.Msg()
					).IfErrorT(exception =>
						new Failed.Msg(exception)
					)
				).Switch();
			}
		}

		public static class Succeeded {
			public class Msg : IMsg {}

			public class Handler : IMsgHandler<Succeeded.Msg, AppState> {
				public AppState Handle(AppState current, Succeeded.Msg msg) {
					return current
					.With(i => i.PaymentMethodsState.UpdatingPaymentMethod, false)
					.With(i => i.NavMsgs, i => List<IS.Redux.Navigation.Navigation.INavMsg>(new IS.Redux.Navigation.Navigation.Msgs.PopMsg(i.AppConfigurationState.AppRoot)));
				}
			}

			public class RxHandler : IRxHandler<AppState> {
				IDisplayMessages Alerter { get; }

				public RxHandler(IDisplayMessages alerter) {
					Alerter = alerter;
				}

				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) {
					return msgs.OfType<Succeeded.Msg>()
					.Do(msg => Alerter.Notify("Card successfully updated.", NotificationState.Success, 6))
					.Select(i => (IMsg)new LoadPaymentMethods.Msg());
				}
			}
		}

		public static class Failed {
			public class Msg : IMsg {
				public Exception Exception { get; }

				public Msg(Exception exception) {
					Exception = exception;
				}
			}

			public class RxHandler : IRxHandler<AppState> {
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) {
					return msgs.OfType<UpdateCreditCard.Failed.Msg>()
					.Select(msg => {
						return new RequestErrored.Msg(msg.Exception, "Failed to update payment method.", "Request Failed");
					});
				}
			}

			public class Handler : IMsgHandler<Failed.Msg, AppState> {
				public AppState Handle(AppState current, Failed.Msg msg) {
					return current
				   .With(i => i.PaymentMethodsState.UpdatingPaymentMethod, false);
				}
			}
		}

		public class RequestHandler : IRequestHandler<Msg> {
			IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings) {
				HttpSettings = httpSettings;
			}

			public System.Threading.Tasks.Task<Unit> Handle(Msg request, CancellationToken cancellationToken) {
				// Builds a PUT to v2/payment/creditcards/{CreditCardID} on the authenticated base
				// request and discards the response, completing with Unit. A failing call faults
				// the returned task, which Handler turns into Failed.Msg.
				return HttpSettings.GetAuthenticatedRequest()
				.AppendPathSegments("v2", "payment", "creditcards")
				.AppendPathSegment(request.CreditCardID)
				.WithJsonContent()
				.PutJsonAsync(request, cancellationToken)
				.Map(response => Unit.Value);
			}
		}
	}
}
