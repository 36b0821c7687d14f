/*
 * Saves a contact by validating its delivery address and then sending it, using store messages and
 * MediatR requests. An UpdateContactMsg or CreateContactMsg makes StartedHandler set
 * ContactState.SavingContact. Handler then checks the address with ValidationHandler, lets the
 * user confirm or choose an address, and resends the message to the PUT or POST handler. The
 * outcome arrives as a Succeeded, Canceled or Failed message, and each of those reducers clears
 * SavingContact.
 */
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using IS.Redux.Navigation;
using Navigation = IS.Redux.Navigation.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Contacts
{
	public static class SaveContact
	{
		/// <summary>
		/// Acts first as the store message that starts a save, then as the MediatR request
		/// UpdateRequestHandler receives once the address is settled; CreateContactMsg plays the
		/// same two roles with NewContactRequestHandler.
		/// </summary>
		public class UpdateContactMsg : IMsg, IRequest
		{
			public UpdateContactMsg(ExistingContactUpdateRequest request)
			{
				Request = request;
			}

			public ExistingContactUpdateRequest Request { get; }
		}

		public class CreateContactMsg : IMsg, IRequest
		{
			public CreateContactMsg(NewContactUpdateRequest request)
			{
				Request = request;
			}

			public NewContactUpdateRequest Request { get; }
		}
		
		public class StartedHandler :
			IMsgHandler<UpdateContactMsg, AppState>,
			IMsgHandler<CreateContactMsg, AppState>
		{
			public AppState Handle(AppState current, UpdateContactMsg updateContactMsg) => Handle(current);

			public AppState Handle(AppState current, CreateContactMsg msg) => Handle(current);

			/// <summary>
			/// Both message kinds raise the same flag, which the Succeeded, Canceled and Failed
			/// reducers reset.
			/// </summary>
			private AppState Handle(AppState current) => current.With(i => i.ContactState.SavingContact, true);
		}

		public class Handler : IRxHandler<AppState>
		{
			public Handler(ITryRx tryRx, IContactAddressValidator contactValidator, IDisplayMessages alerter)
			{
				TryRx = tryRx;
				ContactValidator = contactValidator;
				Alerter = alerter;
			}
			
			private ITryRx TryRx { get; }
			private IContactAddressValidator ContactValidator { get; }
			private IDisplayMessages Alerter { get; }

			/// <summary>
			/// Both message kinds are upcast to their shared UpdateContactRequest so one pipeline
			/// serves them. FromAsync yields an observable of result messages, and the two
			/// SelectMany(i =&gt; i) calls flatten it into the output. A validation error skips the
			/// prompts and becomes Failed.Msg.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
				msgs.OfType<UpdateContactMsg>().Select(msg => (UpdateContactRequest)msg.Request)
					.Merge(
						msgs.OfType<CreateContactMsg>().Select(msg => (UpdateContactRequest)msg.Request))
					.SelectMany(request =>
						TryRx.TryWithRetry(
							new ValidationRequest(request.DeliveryAddress))
						.MapT(response => Observable.FromAsync(async (token) => {
							var address = request.DeliveryAddress;

							// A null Corrected, which ValidationHandler also returns for a 400
							// reply, makes the user confirm the typed address; declining emits
							// Canceled.Msg and nothing is saved.
							if (response.Corrected == null)
							{
								if (!await Alerter.Query("Address could not be verified. Proceed anyway?", "Warning", "Proceed", "Cancel"))
								{
									return Observable.Return<IMsg>(new Canceled.Msg());

								}
							}
							else if (!response.AreSame)
							{
								// When a correction differs from the input, the user picks one and
								// a null choice cancels; if AreSame is true the typed address is
								// kept.
								address = await ContactValidator.Choose(address, response.Corrected);

								if (address == null)
								{
									return Observable.Return<IMsg>(new Canceled.Msg());
								}
							}
							// The original request is copied with the settled address into the
							// matching message type and sent through TryRx as an IRequest.
							// Completion maps to Succeeded.Msg and an exception to Failed.Msg.
							return
								TryRx.TryWithRetry(
									(IRequest)(request as ExistingContactUpdateRequest is ExistingContactUpdateRequest updateRequest ? new UpdateContactMsg(updateRequest.With(i => i.DeliveryAddress, address)) :
									(IRequest)(request as NewContactUpdateRequest is NewContactUpdateRequest newRequest ? new CreateContactMsg(newRequest.With(i => i.DeliveryAddress, address)) :
									(IRequest)null
									)))
									.MapT<Unit, IMsg>(unit => new Succeeded.Msg())
									.IfErrorT(ex => new Failed.Msg(ex));
						
						}).SelectMany(i => i))
						.IfErrorT(exception => Observable.Return<IMsg>(new Failed.Msg(exception)))).SelectMany(i => i);
		}

		public static class Succeeded
		{
			public class Msg : IMsg { }

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// Replaces NavMsgs with a single pop on the app root and clears the saving flag.
				/// </summary>
				public AppState Handle(AppState current, Msg msg) => current
					.With(i => i.NavMsgs, List<Navigation.INavMsg>(new Navigation.Msgs.PopMsg(current.AppConfigurationState.AppRoot)))
					.With(i => i.ContactState.SavingContact, false);
			}

			public class RxHandler : IRxHandler<AppState>
			{
				private IDisplayMessages Alerter { get; }

				public RxHandler(IDisplayMessages alerter)
				{
					Alerter = alerter;
				}

				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					msgs.OfType<Msg>()
						.Select(msg =>
						{
							Alerter.Notify("Contact saved.", NotificationState.Success, 6);
							// Besides the notification, emits LoadContactInfo.Msg so the contact
							// info is loaded again.
							return (IMsg)new LoadContactInfo.Msg();
						});
			}
		}

		public static class Canceled
		{
			public class Msg : IMsg { }

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg) => current
					.With(i => i.ContactState.SavingContact, false);
			}

			public class RxHandler : IRxHandler<AppState>
			{
				private IDisplayMessages Alerter { get; }

				public RxHandler(IDisplayMessages alerter)
				{
					Alerter = alerter;
				}

				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					msgs.OfType<Msg>()
						.Select(msg =>
						{
							Alerter.Notify("Operation canceled.", NotificationState.Info, 6);
							// Only the notification is wanted; each message maps to an empty
							// observable, and Switch flattens these, so nothing is emitted.
							return Observable.Empty<IMsg>();
						}).Switch();
			}
		}


		public static class Failed
		{
			public class Msg : IMsg
			{
				public Msg(Exception exception)
				{
					Exception = exception;
				}

				public Exception Exception { get; }
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					msgs.OfType<Msg>().SelectMany(msg => 
						Observable.Return(new RequestErrored.Msg(msg.Exception, "Failed to save contact info.", "Request Failed")));
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg) => current
					.With(i => i.ContactState.SavingContact, false);
			}
		}

		public class UpdateRequestHandler : AsyncRequestHandler<UpdateContactMsg>
		{
			public UpdateRequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			private IHttpSettings HttpSettings { get; }

			/// <summary>
			/// PUTs the whole request as JSON to v2/contacts/{ContactId}.
			/// </summary>
			protected override Task Handle(UpdateContactMsg request, CancellationToken cancellationToken) =>
				HttpSettings
				.GetAuthenticatedRequest()
				.AppendPathSegments("v2", "contacts", request.Request.ContactId)
				.WithJsonContent()
				.WithJsonAccept()
				.PutJsonAsync(request.Request, cancellationToken);
		}

		public class NewContactRequestHandler : AsyncRequestHandler<CreateContactMsg>
		{
			public NewContactRequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			private IHttpSettings HttpSettings { get; }

			/// <summary>
			/// POSTs the new contact as JSON to v2/contacts; no response body is read.
			/// </summary>
			protected override Task Handle(CreateContactMsg request, CancellationToken cancellationToken) =>
				HttpSettings
				.GetAuthenticatedRequest()
				.AppendPathSegments("v2", "contacts")
				.WithJsonContent()
				.WithJsonAccept()
				.PostJsonAsync(request.Request, cancellationToken);

		}

		/// <summary>
		/// This whole object, Address included, is the JSON body that ValidationHandler posts.
		/// </summary>
		public class ValidationRequest : IRequest<ValidateContactResponse>
		{
			public ValidationRequest(ContactAddress address)
			{
				Address = address;
			}

			public ContactAddress Address { get; }
		}

		public class ValidationHandler : IRequestHandler<ValidationRequest, ValidateContactResponse>
		{
			public ValidationHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			private IHttpSettings HttpSettings { get; }

			public async Task<ValidateContactResponse> Handle(ValidationRequest request, CancellationToken cancellationToken)
			{
				// Allowing 400 makes Flurl return that reply instead of throwing; any other error
				// status still throws to the caller.
				var responseTask =
					HttpSettings
					.GetAuthenticatedRequest()
					.AppendPathSegments("v2", "contacts", "validateAddress")
					.WithJsonContent()
					.WithJsonAccept()
					.AllowHttpStatus(System.Net.HttpStatusCode.BadRequest)
					.PostJsonAsync(request, cancellationToken);

				var response = await responseTask;

				// A 400 counts as an unverifiable address. Other replies are read from the same
				// completed task, so the request is sent only once.
				if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
				{
					return new ValidateContactResponse { AreSame = false, Corrected = null };
				}

				return await responseTask.ReceiveJson<ValidateContactResponse>();

			}
		}

	}

}
