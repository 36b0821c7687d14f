/*
 * Backs a form that creates a new account contact or edits the one selected in the Redux store,
 * switching between the two by whether the store's selected contact id matches a contact. Store
 * projections feed read-only properties, and the selected contact seeds the editable fields, each
 * of which carries its own validator. The save command is enabled only while every field validates
 * and no save or delete is running. It sends a create or update message built by
 * AppendContactInfo. Subscriptions reformat phone input and preselect contact and phone types as
 * the store's lists arrive.
 */
using eBill.Models;
using eBill.Models.Account;
using static eBill.Models.AccountContactSettings;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace eBill.ViewModels.Contacts
{
    /// <summary>
    /// Every subscription and property is added to Disposables, so disposing the base view model
    /// tears down all store projections and side effects together.
    /// </summary>
    public class UpsertContactViewModel : Base.BaseReduxVM
    {
        //public readable props to set up the view
        public ReadOnlyReactiveProperty<AccountContact> SelectedContact { get; }
        /// <summary>
        /// True only for a contact manager, and then only when the contact's type allows web users
        /// and the contact is neither the primary contact nor the signed-in user.
        /// </summary>
        public ReadOnlyReactiveProperty<bool> WebUserEditingAllowed { get; }
        public ReadOnlyReactiveProperty<Lst<string>> States { get; }
        public ReadOnlyReactiveProperty<Lst<ContactType>> ContactTypes { get; }
        public ReadOnlyReactiveProperty<Lst<ContactPhoneType>> ContactPhoneTypes { get; }
        public ReadOnlyReactiveProperty<bool> SavingContact { get; }
        public ReadOnlyReactiveProperty<bool> DeletingContact { get; }

        //props bound to display data
        public ReactiveProperty<string> FirstName { get; }
        public ReactiveProperty<string> LastName { get; }
        public ReactiveProperty<string> PrimaryPhone { get; }
        public ReactiveProperty<string> SecondaryPhone { get; }
        public ReactiveProperty<string> Email { get; }
        public ReactiveProperty<string> AddressPrimary { get; }
        public ReactiveProperty<string> AddressSecondary { get; }
        public ReactiveProperty<string> City { get; }
        public ReactiveProperty<string> State { get; }
        public ReactiveProperty<string> ZipCode { get; }
        public ReactiveProperty<ContactType> SelectedContactType { get; }
        public ReactiveProperty<ContactPhoneType> SelectedPrimaryPhoneType { get; }
        public ReactiveProperty<ContactPhoneType> SelectedSecondaryPhoneType { get; }
        public ReactiveProperty<string> WebUsername { get; }
        public ReactiveProperty<string> WebPassword { get; }
        public ReactiveProperty<bool> WebUserActive { get; }

        //commands
        public ReactiveCommand SaveContactCommand { get; }
        public ReactiveCommand DeleteContactCommand { get; }

        //private fields
        private IDisplayMessages Alerter { get; }

        public UpsertContactViewModel(IDisplayMessages alerter, IStore<AppState> store)
            : base(store)
        {
            // Shared by both phone fields: empty input counts as valid, so a phone is optional,
            // and only a non-empty value must pass the formatted-number check.
            string PhoneValidator(string phone)
            {
                if (string.IsNullOrEmpty(phone))
                {
                    return null;
                }

                if (!FormattingAndValidation.IsValidFormattedPhoneNumber(phone))
                {
                    return "If present, a phone number must have 10 digits.";
                }

                return null;
            }

            Alerter = alerter;

            //set up the public properties
            SelectedContact = Store.Project(i => i.ContactState.SelectedContactId)
                .CombineLatest(
                    Store.Project(i => i.ContactState.Contacts),
                    (id, contacts) => contacts.FirstOrDefault(c => c.ContactId == id))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Emits the state values once, since the list never changes; the State validator
            // checks input against this list.
            States = Observable.Return(StateTools.States.Values.Select(v => v).Freeze())
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Only types that allow new contacts are offered, sorted by DisplayIndex.
            ContactTypes = Store.Project(i => i.ContactState.ContactTypes)
                .Select(types => types.Where(t => t.AllowNewContacts).OrderBy(t => t.DisplayIndex).Freeze())
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            ContactPhoneTypes = Store.Project(i => i.ContactState.ContactPhoneTypes)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            SavingContact = Store.Project(i => i.ContactState.SavingContact)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            DeletingContact = Store.Project(i => i.ContactState.DeletingContact)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            //set up props bound for displaying data
            FirstName = SelectedContact.Select(i => string.Empty)
                .ToReactiveProperty()

                .SetValidateNotifyError(name =>
                {
                    // With an existing contact selected, the name is not required, which matches
                    // the update path ignoring it.
                    if (SelectedContact.Value != null)
                    {
                        return null;
                    }

                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        return null;
                    }

                    return "Must enter a First Name.";
                })
                .AddTo(Disposables);

            LastName = SelectedContact.Select(i => string.Empty).ToReactiveProperty()
                .SetValidateNotifyError(name =>
                {
                    if (SelectedContact.Value != null)
                    {
                        return null;
                    }

                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        return null;
                    }

                    return "Must enter a Last Name.";
                })
                .AddTo(Disposables);

            // Not tied to SelectedContact; required only in create mode, which lets the save
            // command read ContactTypeId from it without a null check.
            SelectedContactType = new ReactiveProperty<ContactType>()
                .SetValidateNotifyError(type =>
                {
                    if (SelectedContact.Value != null)
                    {
                        return null;
                    }

                    if (type != null)
                    {
                        return null;
                    }

                    return "Must have a contact type.";
                })
                .AddTo(Disposables);

            // Seeds the field with the contact's phone, or an empty string for a new contact,
            // passed through the same formatter the input subscription below uses.
            PrimaryPhone = SelectedContact.Select(c => c?.PrimaryPhone?.Phone ?? string.Empty).Select(FormattingAndValidation.FormatPhone)
                .ToReactiveProperty()
                .SetValidateNotifyError(PhoneValidator)
                .AddTo(Disposables);

            SecondaryPhone = SelectedContact.Select(c => c?.SecondaryPhone?.Phone ?? string.Empty).Select(FormattingAndValidation.FormatPhone)
                .ToReactiveProperty()
                .SetValidateNotifyError(PhoneValidator)
                .AddTo(Disposables);

            // An empty email passes; only a non-empty address must be valid.
            Email = SelectedContact.Select(c => c?.EmailAddress)
                .ToReactiveProperty()
                .SetValidateNotifyError(e =>
                {
                    if (string.IsNullOrEmpty(e))
                    {
                        return null;
                    }

                    if (!FormattingAndValidation.IsValidEmailAddress(e))
                    {
                        return "If present, an email address must be valid.";
                    }

                    return null;
                })
                .AddTo(Disposables);

            AddressPrimary = SelectedContact.Select(c => c?.DeliveryAddress?.AddressLine1)
                .ToReactiveProperty()
                .SetValidateNotifyError(address =>
                {
                    if (!string.IsNullOrWhiteSpace(address))
                    {
                        return null;
                    }

                    return "Street Address is required.";
                })
                .AddTo(Disposables);

            // A second address line is allowed only when the street address is filled. This check
            // reads AddressPrimary's current value when this field's own value is validated.
            AddressSecondary = SelectedContact.Select(c => c?.DeliveryAddress?.AddressLine2)
                .ToReactiveProperty()
                .SetValidateNotifyError(secondary =>
                {
                    if (string.IsNullOrEmpty(secondary))
                    {
                        return null;
                    }

                    if (string.IsNullOrEmpty(AddressPrimary.Value))
                    {
                        return "Need to fill in Street Address as well.";
                    }

                    return null;
                })
                .AddTo(Disposables);

            City = SelectedContact.Select(c => c?.DeliveryAddress?.City)
                .ToReactiveProperty()
                .SetValidateNotifyError(city =>
                {
                    if (!string.IsNullOrEmpty(city))
                    {
                        return null;
                    }

                    return "City is required.";
                })
                .AddTo(Disposables);

            // The value must be one of the entries in States. For example, an empty value reports
            // "State is required" before the list is checked.
            State = SelectedContact.Select(c => c?.DeliveryAddress?.StateAbbreviation)
                .ToReactiveProperty()
                .SetValidateNotifyError(state =>
                {
                    if (string.IsNullOrEmpty(state))
                    {
                        return "State is required.";
                    }

                    if (!States.Value.Contains(state))
                    {
                        return "Not a valid state abbreviation.";
                    }

                    return null;
                })
                .AddTo(Disposables);

            // Accepts 5 characters, all digits, or 10 characters with 9 digits and a hyphen at
            // index 5. For example, "12345" and "12345-6789" pass, while "123456789" fails the
            // length check and "1234-56789" fails the hyphen position.
            ZipCode = SelectedContact.Select(c => c?.DeliveryAddress?.PostalCode)
                .ToReactiveProperty()
                .SetValidateNotifyError(zipCode =>
                {
                    if (string.IsNullOrEmpty(zipCode))
                    {
                        return "Zip Code is required.";
                    }

                    if (zipCode.Length != 5 && zipCode.Length != 10)
                    {
                        return "Zip Code must be either the 5 or 9 digit version.";
                    }

                    switch (zipCode.Length)
                    {
                        case 5:
                            if (!zipCode.All(char.IsDigit))
                            {
                                return "Short Zip Code must be 5 digits long.";
                            }
                            break;
                        case 10:
                            if (zipCode.Count(char.IsDigit) != 9 || zipCode[5] != '-')
                            {
                                return "Long form Zip Code must be of format 12345-6789";
                            }
                            break;
                    }

                    return null;
                })
                .AddTo(Disposables);

            // Both phone types start unset and are filled by the ContactPhoneTypes subscription
            // near the end of the constructor.
            SelectedPrimaryPhoneType = new ReactiveProperty<ContactPhoneType>().AddTo(Disposables);
            SelectedSecondaryPhoneType = new ReactiveProperty<ContactPhoneType>().AddTo(Disposables);

            // Starts false for a new contact or a contact without a web user.
            WebUserActive = SelectedContact.Select(i => i?.WebUser?.IsActive ?? false)
                .ToReactiveProperty()
                .AddTo(Disposables);

            // This validator takes the value stream and combines it with the selected contact and
            // WebUserActive, so the error updates when the active flag or selection changes, not
            // just when the username is typed.
            WebUsername = SelectedContact.Select(i => i?.WebUser?.Username)
                .ToReactiveProperty()
                .SetValidateNotifyError(userObservable =>
                {
                    return userObservable.CombineLatest(SelectedContact, WebUserActive,
                        (username, selected, active) =>
                        {
                            // A username is required only when the web user is active and the
                            // contact has no web user yet. Existing web users keep their username.
                            if (!active || (selected?.WebUser != null) || !string.IsNullOrWhiteSpace(username))
                            {
                                return null;
                            }

                            return "Must have a username for a new account.";
                        });
                })
                .AddTo(Disposables);

            // Starts null and is not refreshed from the selected contact. It shares the username
            // rule, so a password is needed only when creating an active web user.
            WebPassword = new ReactiveProperty<string>()
                .SetValidateNotifyError(observable =>
                {
                    return observable.CombineLatest(SelectedContact, WebUserActive,
                        (password, selected, active) =>
                        {
                            if (!active || (selected?.WebUser != null) || !string.IsNullOrWhiteSpace(password))
                            {
                                return null;
                            }

                            return "Must have a password for a new account.";
                        });
                })
                .AddTo(Disposables);


            // Recomputes whenever the manager flag, selection, chosen type or store type list
            // changes. For an existing contact, the stored type decides; in create mode, the type
            // picked in the form decides.
            WebUserEditingAllowed = Store.Project(i => i.UserInfoState.IsContactManager)
                .CombineLatest(SelectedContact,
                    SelectedContactType,
                    Store.Project(i => i.ContactState.ContactTypes),
                    (isManager, currentContact, selectedContactType, availableTypes) =>
                    {
                        if (!isManager)
                        {
                            return false;
                        }

                        if (currentContact != null)
                        {
                            if (currentContact.IsPrimary)
                            {
                                return false;
                            }

                            if (currentContact.WebUser?.IsCurrentUser ?? false)
                            {
                                return false;
                            }

                            // Looks up the existing contact's type among all contact types in the
                            // store. A type missing from that list gives false.
                            var currentTypeData = availableTypes.FirstOrDefault(c => c.ContactTypeId == currentContact.ContactTypeId);
                            return currentTypeData?.AllowWebUser ?? false;
                        }

                        return selectedContactType?.AllowWebUser ?? false;
                    })
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);



            // In create mode, names and type go into a NewContactUpdateRequest. Otherwise only the
            // contact id seeds an ExistingContactUpdateRequest, and both get the shared fields
            // from AppendContactInfo.
            SaveContactCommand = this.CreateCommand(
                () =>
                {
                    if (SelectedContact.Value == null)
                    {
                        var newContact = this.AppendContactInfo(new NewContactUpdateRequest
                        {
                            FirstName = FirstName.Value,
                            LastName = LastName.Value,
                            ContactTypeId = SelectedContactType.Value.ContactTypeId
                        });

                        return new SaveContact.CreateContactMsg(newContact);
                    }

                    var existingContact =
                        this.AppendContactInfo(new ExistingContactUpdateRequest {ContactId = SelectedContact.Value.ContactId});

                    return new SaveContact.UpdateContactMsg(existingContact);
                },
                FirstName.CombineErrors(LastName, SelectedContactType, PrimaryPhone, SecondaryPhone, Email, AddressPrimary, AddressSecondary, City, State, ZipCode, WebUsername, WebPassword)
                    .CombineLatest(SavingContact, DeletingContact, (hasError, saving, deleting) => !(hasError | saving | deleting)));


            // Refuses, with an alert, when nothing is selected or the contact is not deletable;
            // otherwise it asks for confirmation and dispatches the delete only if the user
            // agrees.
            DeleteContactCommand = this.CreateCommand(
                async () =>
                {
                    if ((SelectedContact.Value == null) || (!SelectedContact.Value.IsDeletable))
                    {
                        await Alerter.Alert("Cannot delete this contact at this time.", "Operation Failed");
                        return;
                    }

                    var confirm = await Alerter.Query($"Are you sure you want to delete {SelectedContact.Value.Name}?",
                        "Confirm Delete",
                        "Delete",
                        "Cancel");

                    if (confirm)
                    {
                        Store.Dispatch(new DeleteContact.Msg(SelectedContact.Value.ContactId));
                    }

                    return;
                },
                DeletingContact.CombineLatest(SavingContact, (deleting, saving) => !deleting && !saving));



            //set up side-effects
            PrimaryPhone
                .Subscribe(phone =>
                {
                    var formatted = FormattingAndValidation.FormatPhone(phone);
                    if (formatted != phone)
                    {
                        PrimaryPhone.Value = formatted;
                    }
                })
                .AddTo(Disposables);

            // Same reformatting for the second phone field.
            SecondaryPhone
                .Subscribe(
                    phone =>
                    {
                        var formatted = FormattingAndValidation.FormatPhone(phone);
                        if (formatted != phone)
                        {
                            SecondaryPhone.Value = formatted;
                        }
                    })
                .AddTo(Disposables);


            //if upserting, and only single contact type available, select it to avoid having to dig through options
            ContactTypes
                .Subscribe(types =>
                {
                    // Auto-selection happens only for exactly one type; with several, the user
                    // must choose and the required-type validator applies in create mode.
                    if (types.Count == 1)
                    {
                        SelectedContactType.Value = types.First();
                    }
                })
                .AddTo(Disposables);


            // Runs whenever the phone type list emits, reading the selected contact at that
            // moment. Each phone gets the type matching the contact's stored PhoneTypeId, or the
            // list's first type when there is no match or no contact.
            ContactPhoneTypes
                .Subscribe(phoneTypes =>
                {
                    SelectedPrimaryPhoneType.Value = phoneTypes.FirstOrDefault(type => SelectedContact.Value?.PrimaryPhone?.PhoneTypeId == type.PhoneTypeId) ??
                                                     phoneTypes.First();

                    SelectedSecondaryPhoneType.Value = phoneTypes.FirstOrDefault(type => SelectedContact.Value?.SecondaryPhone?.PhoneTypeId == type.PhoneTypeId) ??
                                                       phoneTypes.First();
                })
                .AddTo(Disposables);
        }

        /// <summary>
        /// Copies the fields shared by create and update requests onto the given request and
        /// returns the same instance, so callers keep the specific request type.
        /// </summary>
        private T AppendContactInfo<T>(T request)
            where T : UpdateContactRequest
        {
            // An empty phone becomes null rather than an empty entry. A non-empty phone takes its
            // type from the matching phone-type selector.
            request.PrimaryPhone = string.IsNullOrEmpty(PrimaryPhone.Value)
                ? null
                : new UpdateContactRequest.ContactPhone { Phone = PrimaryPhone.Value, PhoneTypeId = SelectedPrimaryPhoneType.Value.PhoneTypeId };

            request.SecondaryPhone =
                string.IsNullOrEmpty(SecondaryPhone.Value)
                    ? null
                    : new UpdateContactRequest.ContactPhone { Phone = SecondaryPhone.Value, PhoneTypeId = SelectedSecondaryPhoneType.Value.PhoneTypeId };

            // An empty email is sent as null.
            request.EmailAddress = string.IsNullOrEmpty(Email.Value) ? null : Email.Value;

            // The address is always sent; the validators have already required street, city, state
            // and zip before save is enabled.
            request.DeliveryAddress = new eBill.Models.ContactAddress
            {
                AddressLine1 = AddressPrimary.Value,
                AddressLine2 = AddressSecondary.Value,
                City = City.Value,
                StateAbbreviation = State.Value,
                PostalCode = ZipCode.Value,
            };

            // A web user is sent when an editable one is active, or whenever the contact already
            // has a web user. In the second case, a deactivation still reaches the request with
            // IsActive false.
            if ((WebUserEditingAllowed.Value && WebUserActive.Value) || (SelectedContact.Value?.WebUser != null))
            {
                request.WebUser = new UpdateContactRequest.ContactWebUser
                {
                    IsActive = WebUserActive.Value,
                    Username = WebUsername.Value,
                    Password = WebPassword.Value
                };
            }

            return request;
        }
    }
}
