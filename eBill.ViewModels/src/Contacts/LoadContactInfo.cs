/*
 * Fetches the account's contact list and stores it in ContactState. Dispatching Msg makes
 * StartedHandler mark loading and empty the current list, while Handler sends the Msg through
 * TryRx and maps the result to Succeeded or Failed. Succeeded stores the response's
 * AccountContacts and ends loading. Failed ends loading and raises RequestErrored, leaving the
 * list empty. RequestHandler performs the authenticated GET and the JSON deserialization.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Flurl.Http;
using RaltaTix.Redux.Reactive.Observable;
using MediatR;
using Newtonsoft.Json;
using Reactive.Bindings;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using eBill.Models;
using eBill.ViewModels.Extensions;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Contacts
{
	public static class LoadContactInfo
	{
		public class Msg : IMsg, IRequest<ContactListResponse>
		{
			
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
			{
				// Clearing the list here means that while loading, and after a failure, the view
				// shows no contacts rather than the previous ones.
				return current
					.With(i => i.ContactState.LoadingContactData, true)
					.With(i => i.ContactState.Contacts, Lst<Models.Account.AccountContact>.Empty);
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
						// With Switch, a newer load request replaces an older one, so a slow
						// earlier response cannot overwrite a later one.
						return TryRx.TryWithRetry(msg)
							.MapT(contactList => new Succeeded.Msg(contactList) as IMsg)
							.IfErrorT(ex => new Failed.Msg(ex));
					})
					.Switch();
			}
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public ContactListResponse Response { get; }

				public Msg(ContactListResponse contactList)
				{
					Response = contactList;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					// Freeze turns the response collection into the Lst form that
					// ContactState.Contacts holds, matching the empty Lst set when loading starts.
					return current
						.With(i => i.ContactState.Contacts, msg.Response.AccountContacts.Freeze())
						.With(i => i.ContactState.LoadingContactData, false);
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
							return new RequestErrored.Msg(msg.Exception, "Failed to load contact info.")
								.Return();
						})
						.Switch();
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					// Contacts is not restored, so after a failure it stays empty as
					// StartedHandler left it.
					return current.With(i => i.ContactState.LoadingContactData, false);
				}
			}
		}

		public class RequestHandler : IRequestHandler<Msg, ContactListResponse>
		{
			private IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			public Task<ContactListResponse> Handle(Msg request, CancellationToken cancellationToken)
			{
				// Requests v2/contacts with a JSON Accept header and deserializes the body into
				// ContactListResponse; an HTTP or parse failure faults the returned task.
				return HttpSettings
					.GetAuthenticatedRequest()
					.AppendPathSegments("v2", "contacts")
					.WithJsonAccept()
					.GetJsonAsync<ContactListResponse>(cancellationToken);
			}
		}
	}
}
