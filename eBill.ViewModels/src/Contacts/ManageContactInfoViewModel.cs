/*
 * Exposes the contact-management screen's state and commands by projecting AppState from the store
 * into read-only reactive properties. Contacts joins the stored contacts with the phone type list
 * to label each number. The commands dispatch LoadContactInfo and ShowContactInput messages. Every
 * subscription is added to Disposables so that it ends with the view model.
 */
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using RaltaTix.Redux;
using RaltaTix.Functional;
using IS.Redux.Navigation;
using RaltaTix.Redux.Reactive.Observable;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using eBill.Models;
using IS.AppBases.VM;
using static eBill.Models.AccountContactSettings;
using eBill.Models.Account;

namespace eBill.ViewModels.Contacts
{
	public class ManageContactInfoViewModel : BaseReduxVM
	{
		public ReadOnlyReactiveProperty<bool> AllowNewContact { get; }
		public ReadOnlyReactiveProperty<Lst<ContactPhoneType>> PhoneTypes { get; }
		public ReadOnlyReactiveProperty<Lst<ContactWrapper>> Contacts { get; }
		public ReadOnlyReactiveProperty<bool> LoadingContacts { get; }

		public ReactiveCommand LoadContactInfoCommand { get; }
		public ReactiveCommand AddContactCommand { get; }
		public ReactiveCommand<ContactWrapper> EditContactCommand { get; }
        
		public ManageContactInfoViewModel(IStore<AppState> store) : base(store, CustomMessageLocation.ManageContactInfo)
		{
			// False when no contact type allows new contacts, including when the list is empty,
			// and this disables AddContactCommand.
			AllowNewContact = store
				.Project(i => i.ContactState.ContactTypes)
				.Select(i => i.Any(x => x.AllowNewContacts))
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			PhoneTypes = store
				.Project(i => i.ContactState.ContactPhoneTypes)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			LoadingContacts = store
				.Project(i => i.ContactState.LoadingContactData)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// CombineLatest emits only after both sources have produced a value, and it rebuilds
			// the wrappers whenever either the contacts or the phone types change.
			Contacts = store
				.Project(i => i.ContactState.Contacts)
				.CombineLatest(PhoneTypes, (contacts, phoneTypes) =>
				{
					return contacts
						.Select(c =>
						{
							// When no phone type has a matching id, the label falls back to the
							// literal Primary or Secondary.
							var contact = new ContactWrapper(c) {
								PrimaryPhoneType = phoneTypes.FirstOrDefault(type => type.PhoneTypeId == c.PrimaryPhone?.PhoneTypeId)?.DisplayName ?? "Primary",
								SecondaryPhoneType = phoneTypes.FirstOrDefault(type => type.PhoneTypeId == c.SecondaryPhone?.PhoneTypeId)?.DisplayName ?? "Secondary"
							};

							return  contact;
						});
				})
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// Disabled while a load is in progress, so this command cannot start overlapping
			// loads.
			LoadContactInfoCommand = this
				.CreateCommand(() => new LoadContactInfo.Msg(), LoadingContacts.Inverse());

			AddContactCommand = this.CreateCommand(() => new ShowContactInput.Msg(), AllowNewContact);
			EditContactCommand = this.CreateCommand<ContactWrapper>(contact =>
			{
				// Null or non-editable contacts are ignored; otherwise the input screen opens for
				// that contact's id.
				if(contact != null && contact.IsEditable == true)
				{
					store.Dispatch(new ShowContactInput.Msg(contact.Contact.ContactId));
				}
			});
        }
    }
}
