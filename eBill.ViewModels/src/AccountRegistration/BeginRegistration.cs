/*
 * Starts registration anonymously from an invoice number and amount due. StartedHandler raises
 * LoginState.FindingBillingAccount, and Handler sends Msg through TryRx with retry. Msg doubles as
 * the MediatR request that RequestHandler posts to Registration/Begin. A SUCCESS status becomes
 * Succeeded.Msg, which stores the invoice number, clears the flag, pushes
 * FinishRegistrationViewModel and may alert the user to expect a code. Any other status or an
 * error becomes Failed.Msg, which clears the flag and emits RequestErrored.
 */
using eBill.Models.Registration;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;
using IS.Redux.Navigation.Navigation;
using Msgs = IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.AccountRegistration
{
	public static class BeginRegistration
	{
		public class Msg : IMsg, MediatR.IRequest<BeginRegistrationResponse>
		{
			public string InvoiceNumber { get; }
			public double AmountDue { get; }

			public Msg(string invoiceNumber, double amountDue)
			{
				InvoiceNumber = invoiceNumber;
				AmountDue = amountDue;
			}
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg) =>
				current.With(i => i.LoginState.FindingBillingAccount, true);
		}

		public class Handler : IRxHandler<AppState>
		{
			ITryRx TryRx { get; }

			public Handler(ITryRx tryRx)
			{
				TryRx = tryRx;
			}

			/// <summary>
			/// Switch keeps only the newest request, so an earlier in-flight registration's result
			/// is dropped once another Msg arrives.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
				msgs.OfType<Msg>()
					.Select(m => TryRx.TryWithRetry<BeginRegistrationResponse>(m)
						.MapT(result =>
						{
							// A reply that arrives but has a non-SUCCESS status still fails:
							// ToFailureReason turns its status into reason text, which goes
							// through the string constructor of Failed.Msg.
							return result.Status == RegistrationStatus.SUCCESS
								? new Succeeded.Msg(m.InvoiceNumber, result.TwoFactorMethod) as IMsg
								: new Failed.Msg(result.Status.ToFailureReason());
						})
						.IfErrorT(e => new Failed.Msg(e)))
					.Switch();
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public string InvoiceNumber { get; }
				public TwoFactorAuthMethod Method { get; }

				public Msg(string invoiceNumber, TwoFactorAuthMethod method)
				{
					InvoiceNumber = invoiceNumber;
					Method = method;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// Keeps the invoice number in LoginState, lowers the busy flag and replaces
				/// NavMsgs with a single push of FinishRegistrationViewModel onto the app root.
				/// </summary>
				public AppState Handle(AppState current, Msg msg) =>
					current
						.With(i => i.LoginState.InvoiceNumber, msg.InvoiceNumber)
						.With(i => i.LoginState.FindingBillingAccount, false)
						.With(i => i.NavMsgs, List<INavMsg>(
							new Msgs.PushMsg(current.AppConfigurationState.AppRoot, typeof(FinishRegistrationViewModel), true)));
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					msgs.OfType<Msg>()
						.Select(m => m.Method switch
						{
							TwoFactorAuthMethod.SMS => Observable.Return<IMsg>(new eBill.ViewModels.Utilities.ShowAlert.Msg("Please check the account primary contact phone for a message with the Authorization Code.", "Action Needed")), 
							TwoFactorAuthMethod.PHONE_CALL => Observable.Return<IMsg>(new eBill.ViewModels.Utilities.ShowAlert.Msg("Please check the account primary contact phone for a call with the Authorization Code.", "Action Needed")), 
							_ => Observable.Empty<IMsg>()
						})
						.Switch();
			}
		}

		public static class Failed
		{
			public class Msg : IMsg
			{
				public Exception Exception { get; }
				public string FailureMessage { get; }

				/// <summary>
				/// Used for errors from the request, pairing the exception with a fixed message.
				/// </summary>
				public Msg(Exception exception)
				{
					Exception = exception;
					FailureMessage = "Cannot register at this time. Please try again or contact your provider.";
				}

				/// <summary>
				/// Used for status failures. Exception stays null and the reason gets a suffix, so
				/// a reason R becomes "R Please try again or contact your provider."
				/// </summary>
				public Msg(string failureMessage)
				{
					FailureMessage = failureMessage + " Please try again or contact your provider.";
				}
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					from m in msgs.OfType<Msg>()
					from n in Observable.Return(new Utilities.RequestErrored.Msg(m.Exception,
						m.FailureMessage, "Registration Failed"))
					select n;
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg) =>
					current.With(i => i.LoginState.FindingBillingAccount, false);
			}
		}

		public class RequestHandler : MediatR.IRequestHandler<Msg, BeginRegistrationResponse>
		{
			IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			/// <summary>
			/// Unlike the call in AddAccount, this builds on the anonymous request from
			/// IHttpSettings, posts Msg as JSON and reads a BeginRegistrationResponse.
			/// </summary>
			public Task<BeginRegistrationResponse> Handle(Msg request, CancellationToken cancellationToken) =>
				HttpSettings
					.GetAnonymousRequest()
					.AppendPathSegments("Registration", "Begin")
					.WithJsonAccept()
					.WithJsonContent()
					// API key required for API requests to anonymous methods
					.WithHeader("IS-ApiKey", "<API_KEY>")
					.PostJsonAsync(request, cancellationToken)
					.ReceiveJson<BeginRegistrationResponse>();
		}
	}
}
