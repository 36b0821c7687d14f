/*
 * Loads the customer's prepaid payment methods into PrepaidState and tracks progress in
 * PrepaidState.LoadingPaymentMethods. StartedHandler marks the load as Loading when a Msg arrives,
 * and Handler runs the GET through TryRx. The Succeeded reducer then sets Loaded and stores the
 * methods, while the Failed reducer sets Errored. Failures are also converted into a
 * RequestErrored.Msg for display. BeginAutoRenewSession later looks up the chosen bank account or
 * card in the stored list.
 */
using Flurl;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using MediatR;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static eBill.ViewModels.Utilities.RequestErrored;

namespace eBill.ViewModels.Prepaid
{
	public static class LoadPrepaidPaymentMethods
	{
		public class Msg : IMsg, IRequest<PaymentMethodsResponse>
		{
			/// <summary>
			/// Constant: every Msg reports BillPay.
			/// </summary>
			public PaymentOptionsFilter Filter
			{
				get
				{
					return PaymentOptionsFilter.BillPay;
				}
			}
		}

		public class StartedHandler : IMsgHandler<LoadPrepaidPaymentMethods.Msg, AppState>
		{
			public AppState Handle(AppState current, LoadPrepaidPaymentMethods.Msg msg)
			{
				return current
					.With(i => i.PrepaidState.LoadingPaymentMethods, LoadState.Loading);
			}
		}

		public class Handler : IRxHandler<AppState>
		{
			private ITryRx TryRx { get; }

			public Handler(ITryRx tryRx)
			{
				TryRx = tryRx;
			}

			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
			{
				// Select plus Switch keeps only the newest load. When another Msg arrives, the
				// earlier in-flight request's result is dropped, so a stale list never overwrites
				// a newer one. This differs from the SelectMany used when beginning an auto-renew
				// session.
				return msgs
					.OfType<LoadPrepaidPaymentMethods.Msg>()
					.Select(
						  msg => TryRx
						  .TryWithRetry<PaymentMethodsResponse>(msg)
						  .MapT(response => new LoadPrepaidPaymentMethods.Succeeded.Msg(response) as IMsg)
						  .IfErrorT(ex => new LoadPrepaidPaymentMethods.Failed.Msg(ex) as IMsg)
						  )
					.Switch();
			}
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public PaymentMethodsResponse Response { get; }
				public Msg(PaymentMethodsResponse response)
				{
					Response = response;
				}
			}

			public class Handler : IMsgHandler<LoadPrepaidPaymentMethods.Succeeded.Msg, AppState>
			{
				public AppState Handle(AppState current, LoadPrepaidPaymentMethods.Succeeded.Msg msg)
				{
					// Replaces the whole PaymentMethods value instead of merging it with what was
					// loaded before.
					return current
						.With(i => i.PrepaidState.LoadingPaymentMethods, LoadState.Loaded)
						.With(i => i.PrepaidState.PaymentMethods, msg.Response.PaymentMethods);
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
					return msgs
						.OfType<LoadPrepaidPaymentMethods.Failed.Msg>()
						.Select(msg => new Utilities.RequestErrored.Msg(msg.Exception, "Failed to retrieve current payment methods.", "Request Failed"));
				}
			}

			public class Handler : IMsgHandler<LoadPrepaidPaymentMethods.Failed.Msg, AppState>
			{
				public AppState Handle(AppState current, LoadPrepaidPaymentMethods.Failed.Msg msg)
				{
					// Previously loaded PaymentMethods stay in place; only the load state changes.
					return current.With(i => i.PrepaidState.LoadingPaymentMethods, LoadState.Errored);
				}
			}
		}

		public class RequestHandler : IRequestHandler<LoadPrepaidPaymentMethods.Msg, PaymentMethodsResponse>
		{
			private IHttpSettings HttpSettings { get; }
			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			public Task<PaymentMethodsResponse> Handle(LoadPrepaidPaymentMethods.Msg request, CancellationToken cancellationToken)
			{
				// GETs v2/payment/methods on the authenticated request and deserializes the JSON
				// body into a PaymentMethodsResponse.
				return HttpSettings.GetAuthenticatedRequest()
					.AppendPathSegments("v2", "payment", "methods")
					.WithJsonAccept()
					.GetJsonAsync<PaymentMethodsResponse>(cancellationToken);
			}
		}
	}
}
