/*
 * Opens contact screens by replacing the pending navigation messages with one push onto the app
 * root. ShowContactInfo pushes ManageContactInfoViewModel. ShowContactInput records the selected
 * contact and then pushes UpsertContactViewModel.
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
using System.Reactive.Linq;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Contacts
{
	public static class ShowContactInfo
	{
		public class Msg : IMsg { }

		public class Handler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg) => current.With(i => i.NavMsgs,
				i => List<Navigation.INavMsg>(new Navigation.Msgs.PushMsg(i.AppConfigurationState.AppRoot, typeof(ManageContactInfoViewModel))));
		}
	}
	

	public static class ShowContactInput
	{
		public class Msg : IMsg
		{
			public Msg(string contactId = null)
			{
				ContactId = contactId;
			}

			public string ContactId { get; }
		}

		public class Handler : IMsgHandler<Msg, AppState>
		{
			/// <summary>
			/// SelectedContactId is set before the push; when the id is omitted, it stores null.
			/// </summary>
			public AppState Handle(AppState current, Msg msg) => current
				.With(i => i.ContactState.SelectedContactId, msg.ContactId)
				.With(i => i.NavMsgs, i => List<Navigation.INavMsg>(new Navigation.Msgs.PushMsg(i.AppConfigurationState.AppRoot, typeof(UpsertContactViewModel))));
		}
	}
}
