/*
 * Wraps an AccountContact so views can bind to its fields, forwarding most properties straight to
 * the wrapped contact, which is fixed at construction. The two phone-type strings are kept
 * separately on the wrapper.
 */
using eBill.Models.Account;

namespace eBill.ViewModels.Contacts
{
    public class ContactWrapper
    {
        public ContactWrapper(AccountContact contact) => Contact = contact;
        
        internal AccountContact Contact { get; }

        public bool IsPrimary => Contact.IsPrimary;

        public bool IsEditable => Contact.IsEditable;

        public bool IsDeletable => Contact.IsDeletable;

        public ContactPhone PrimaryPhone => Contact.PrimaryPhone;

        public ContactPhone SecondaryPhone => Contact.SecondaryPhone;

        public string EmailAddress => Contact.EmailAddress;

        public ContactAddress DeliveryAddress => Contact.DeliveryAddress;

        public string Name => Contact.Name;

        public string ContactType => Contact.ContactType;

        /// <summary>
        /// Not read from Contact: it stays null until code in this assembly assigns it, and the
        /// same holds for SecondaryPhoneType.
        /// </summary>
        public string PrimaryPhoneType { get; internal set; }

        public string SecondaryPhoneType { get; internal set; }

        public AccountContact.ContactWebUser WebUser => Contact.WebUser;
    }
}
