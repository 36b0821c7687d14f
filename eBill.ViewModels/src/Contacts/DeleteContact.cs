/*
 * Deletes a contact through a Redux-style message flow. Dispatching Msg lets StartedHandler set
 * ContactState.DeletingContact. Handler then sends the same Msg through TryRx and turns the
 * outcome into a Succeeded or Failed message. On success the app navigates back to its root,
 * clears the flag, shows a notification and dispatches LoadContactInfo so the list is fetched
 * again. On failure the flag is cleared and RequestErrored is raised, while RequestHandler is the
 * MediatR side that issues the HTTP DELETE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Flurl.Http;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Redux.Reactive.Observable;
using MediatR;
using Reactive.Bindings;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Contacts
{
	public static class DeleteContact
	{
		public class Msg : IMsg, IRequest
		{
			public string ContactId { get; }

			public Msg(string contactId)
			{
				ContactId = contactId;
			}
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
			{
				// Set to true here and set back to false by both Succeeded.Handler and
				// Failed.Handler.
				return current.With(i => i.ContactState.DeletingContact, true);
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
				return msgs.OfType<Msg>()
					.Select(msg =>
					{
						// Switch keeps only the newest inner observable, so if another delete Msg
						// arrives before this one finishes, this result is no longer emitted.
						return TryRx.TryWithRetry(msg)
							.MapT(success => new Succeeded.Msg(msg.ContactId) as IMsg)
							.IfErrorT(exception => new Failed.Msg(exception));
					})
					.Switch();
			}
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public string ContactId { get; }

				public Msg(string contactId)
				{
					ContactId = contactId;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					return current
						.With(i => i.NavMsgs, i => List<INavMsg>(new PopMsg(i.AppConfigurationState.AppRoot)))
						.With(i => i.ContactState.DeletingContact, false);
				}
			}

			public class RxHandler : IRxHandler<AppState>
			{
				private IDisplayMessages Alerter { get; }

				public RxHandler(IDisplayMessages alerter)
				{
					Alerter = alerter;
				}

				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				{
					return msgs.OfType<Msg>()
						.Select(msg =>
						{
							// The notification runs once per Succeeded message, and the
							// LoadContactInfo message emitted next clears the contact list and
							// fetches it again.
							Alerter.Notify("Selected contact deleted.", NotificationState.Success, 6);
							return new LoadContactInfo.Msg().Return();
						})
						.Switch();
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
					return msgs.OfType<Msg>()
						.Select(msg =>
						{
							// Passes the exception along with user-facing text; this handler only
							// converts the message and leaves state alone.
							return new RequestErrored.Msg(msg.Exception, "Failed to remove contact info.")
								.Return();
						})
						.Switch();
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					return current.With(i => i.ContactState.DeletingContact, false);
				}
			}
		}

		public class RequestHandler : IRequestHandler<Msg>
		{
			private IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			public Task<Unit> Handle(Msg request, CancellationToken cancellationToken)
			{
				// The response body is ignored: finishing the DELETE is the only result, mapped to
				// Unit.
				return HttpSettings
					.GetAuthenticatedRequest()
					.AppendPathSegments("v2", "contacts", request.ContactId)
					.DeleteAsync(cancellationToken)
					.Map(response => Unit.Value);
			}
		}
	}


}
