/*
 * Submits a payment session and tracks its progress in app state. Dispatching Msg sets
 * SubmittingPayment, and Handler runs the request through TryRx. Handler then turns the outcome
 * into Succeeded.Msg or Failed.Msg, whose handlers clear the flag again. Success also queues
 * navigation away from SubmitPaymentViewModel, and failure is re-raised as a RequestErrored
 * message. RequestHandler posts the Msg itself as JSON to the submit endpoint.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.Payments
{
	public static class SubmitPayment
	{
		public class Msg : IMsg, IRequest
		{
			public Guid PaymentSessionID { get; }

			public bool AcceptTerms { get; }

			public string ReviewSnapshotBase64EncodedData { get; }

			public string ReviewSnapshotFileExtension { get; }

			public Msg(Guid paymentSessionID, bool acceptTerms, byte[] reviewSnapshotBase64EncodedData, string reviewSnapshotFileExtension)
			{
				PaymentSessionID = paymentSessionID;
				AcceptTerms = acceptTerms;
				// The parameter takes raw bytes, and they are stored as Base64 text so the
				// snapshot serialises as a string. A null array throws here.
				ReviewSnapshotBase64EncodedData = Convert.ToBase64String(reviewSnapshotBase64EncodedData);
				ReviewSnapshotFileExtension = reviewSnapshotFileExtension;
			}
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
				=> current
				.With(i => i.PaymentAuthorizationState.SubmittingPayment, true);
		}

		public class Handler : IRxHandler<AppState>
		{
			private ITryRx TryRx { get; }

			public Handler(ITryRx tryRx)
				=> TryRx = tryRx;

			/// <summary>
			/// Switch follows only the latest Msg. If another arrives before the previous attempt
			/// finishes, the earlier outcome is dropped and no Succeeded or Failed message is
			/// emitted for it.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				=> msgs
				.OfType<Msg>()
				.Select(msg => TryRx.TryWithRetry(msg, null)
					.MapT(success => (IMsg)new Succeeded.Msg())
					.IfErrorT(exception => new Failed.Msg(exception)))
				.Switch();
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
					=> current
					.With(i => i.PaymentAuthorizationState.SubmittingPayment, false)
					.With(i => i.NavMsgs, i => Prelude.List<INavMsg>(
						new RemoveMsg(i.AppConfigurationState.AppRoot, typeof(SubmitPaymentViewModel))));
			}
		}

		public static class Failed
		{
			public class Msg : IMsg
			{
				public Exception Exception { get; }

				public Msg(Exception exception)
					=> Exception = exception;
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
					=> msgs
					.OfType<Msg>()
					.Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to submit payment session.", "Request Failed"));
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// This only clears the flag, while the user-facing error report comes from
				/// RxHandler above.
				/// </summary>
				public AppState Handle(AppState current, Msg msg)
					=> current
					.With(i => i.PaymentAuthorizationState.SubmittingPayment, false);
			}
		}

		public class RequestHandler : IRequestHandler<Msg, Unit>
		{
			private IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
				=> HttpSettings = httpSettings;

			/// <summary>
			/// The POST body holds all four public properties of Msg, including the Base64
			/// snapshot, and the response content is discarded.
			/// </summary>
			public Task<Unit> Handle(Msg request, CancellationToken cancellationToken)
				=> HttpSettings
				.GetAuthenticatedRequest()
				.AppendPathSegments("v2", "payment", "submit")
				.WithJsonContent()
				.PostJsonAsync(request, cancellationToken)
				.Map(response => Unit.Value);
		}
	}
}
