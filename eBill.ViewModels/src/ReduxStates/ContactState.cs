/*
 * Holds the current account's contacts, the selected contact's id, the lists of contact and phone
 * types, and progress flags for loading, deleting and saving. All properties are get-only, so a
 * change means a new instance.
 */
using eBill.Models.Account;
using static eBill.Models.AccountContactSettings;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class ContactState
    {
        public bool LoadingContactData { get; }
        public bool DeletingContact { get; }
        public bool SavingContact { get; }

        public Lst<AccountContact> Contacts { get; }
        public string SelectedContactId { get; }

        public Lst<ContactPhoneType> ContactPhoneTypes { get; }
        public Lst<ContactType> ContactTypes { get; }

        /// <summary>
        /// selectedContactId comes fourth, before contacts, which differs from the property order;
        /// callers must follow this parameter order. The default state passes null here.
        /// </summary>
        public ContactState(
            bool loadingContactData,
            bool deletingContact,
            bool savingContact,
            string selectedContactId,
            Lst<AccountContact> contacts,
            Lst<ContactPhoneType> contactPhoneTypes,
            Lst<ContactType> contactTypes)
        {
            LoadingContactData = loadingContactData;
            DeletingContact = deletingContact;
            SavingContact = savingContact;
            SelectedContactId = selectedContactId;
            Contacts = contacts;
            ContactPhoneTypes = contactPhoneTypes;
            ContactTypes = contactTypes;
        }
    }
}
