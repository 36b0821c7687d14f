/*
 * Adds a billing account from an invoice id and amount due. Dispatching Msg lets StartedHandler
 * raise LoginState.FindingBillingAccount while Handler runs it through TryRx with retry. Msg is
 * also the MediatR request that RequestHandler posts to v3/account/add. Success clears the flag,
 * pops to the app root, shows a notice and emits RetrieveAccountInfo; an error clears the flag and
 * emits RequestErrored.
 */
using MediatR;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using RaltaTix.Redux;
using RaltaTix.Functional;
using Flurl;
using Flurl.Http;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation.Navigation;
using Msgs = IS.Redux.Navigation.Navigation.Msgs;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.AccountOverview;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.AccountRegistration
{
    public static class AddAccount
    {
        /// <summary>
        /// Serves both as the store message and as the JSON body posted by RequestHandler, so its
        /// public properties make up the request payload.
        /// </summary>
        public class Msg : IMsg, IRequest<ChangeAccountResponse>
        {
			public long InvoiceId { get; }

			public decimal AmountDue { get; }

			public Msg(long invoiceId, decimal amountDue)
			{
				InvoiceId = invoiceId;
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
			/// Each Msg becomes its own retrying request observable, and Switch keeps only the
			/// newest one. A second Msg dispatched before the first finishes therefore drops the
			/// first one's outcome. The response content is ignored, so any returned result counts
			/// as success.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
				msgs.OfType<Msg>()
					.Select(m => TryRx.TryWithRetry<ChangeAccountResponse>(m)
						.MapT(result => (IMsg)new Succeeded.Msg())
						.IfErrorT(e => new Failed.Msg(e)))
					.Switch();
		}

        public static class Succeeded
        {
			public class Msg : IMsg { }

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// Lowers the busy flag and replaces NavMsgs with a one-item list holding a pop to
				/// AppRoot.
				/// </summary>
				public AppState Handle(AppState current, Msg msg) =>
					current
						.With(i => i.LoginState.FindingBillingAccount, false)
						.With(i => i.NavMsgs, List<INavMsg>(new Msgs.PopMsg(current.AppConfigurationState.AppRoot)));
			}

            public class RxHandler : IRxHandler<AppState>
            {
				IDisplayMessages Alerter { get; }

                public RxHandler(IDisplayMessages alerter)
                {
					Alerter = alerter;
                }

                /// <summary>
                /// Shows the success notice as a side effect inside Select, once per message, then
                /// emits one RetrieveAccountInfo.Msg(false).
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs.OfType<Msg>()
                        .Select(m =>
                        {
                            Alerter.Notify("New account added.", NotificationState.Success, 6);
                            return Observable.Return<IMsg>(new RetrieveAccountInfo.Msg(false));
                        })
                        .Switch();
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

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg) =>
					current
						.With(i => i.LoginState.FindingBillingAccount, false);
			}

			public class RxHandler : IRxHandler<AppState>
            {
				/// <summary>
				/// Maps each failure one-to-one into a RequestErrored message carrying the original
				/// exception with a fixed text and title.
				/// </summary>
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					from m in msgs.OfType<Msg>()
					from n in Observable.Return(new Utilities.RequestErrored.Msg(m.Exception,
						$"Failed to register new account.", "Request Failed"))
					select n;
			}
        }

		public class RequestHandler : IRequestHandler<Msg, ChangeAccountResponse>
		{
			IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			/// <summary>
			/// Builds on the authenticated request from IHttpSettings, posts Msg as JSON, passes
			/// the cancellation token to the HTTP call and deserializes the reply as
			/// ChangeAccountResponse.
			/// </summary>
			public Task<ChangeAccountResponse> Handle(Msg request, CancellationToken cancellationToken) =>
				HttpSettings
					.GetAuthenticatedRequest()
					.AppendPathSegments("v3", "account", "add")
					.WithJsonAccept()
					.WithJsonContent()
					.PostJsonAsync(request, cancellationToken)
					.ReceiveJson<ChangeAccountResponse>();
		}
	}
}
