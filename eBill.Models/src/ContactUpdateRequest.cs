using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Adds a new contact. ContactTypeId must be a type whose settings allow new contacts, and
/// AllowWebUser must permit it when a WebUser is supplied.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class NewContactUpdateRequest : UpdateContactRequest
{
    /// <summary>
    /// The type of contact that the new contact should add.
    /// Must be an ID present in the AccountContactSettings.ContactTypes.ContactTypeId list present in the SiteSettingsResponse.AccountContactSettings property.
    /// Must also have the capabilities indicated.
    /// </summary>
    public int ContactTypeId {get; set;}

    /// <summary>
    /// The first name of the new contact being added.
    /// </summary>
    public string FirstName {get; set;}

    /// <summary>
    /// The last name of the new contact being added.
    /// </summary>
    public string LastName {get; set;}
}

/// <summary>
/// Updates an existing contact identified by its ContactId.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class ExistingContactUpdateRequest : UpdateContactRequest
{
    /// <summary>
    /// The contactId of the existing contact that is being updated.
    /// </summary>
    public string ContactId { get; set; }
}

/// <summary>
/// Object that represents the contact details to add or update.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class UpdateContactRequest
{
    /// <summary>
    /// The primary phone number for the contact.
    /// </summary>
    public ContactPhone PrimaryPhone { get; set; }

    /// <summary>
    /// The secondary phone number for the contact.
    /// </summary>
    public ContactPhone SecondaryPhone { get; set; }

    /// <summary>
    /// The email address for the contact.
    /// </summary>
    public string EmailAddress { get; set; }

    /// <summary>
    /// The delivery address for the contact.
    /// </summary>
    public ContactAddress DeliveryAddress { get; set; }

    /// <summary>
    /// This contact's web user, used to authenticate with the REST API for maintaining billing and account details.
    /// This contact's web user information will only be updated, added, or removed if authorized by the customer to do so.
    /// </summary>
    public ContactWebUser WebUser { get; set; }

    /// <summary>
    /// Represents a phone number and its associated telephone number type.
    /// </summary>
    public class ContactPhone
    {
        /// <summary>
        /// The telephone number.
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// The type of phone number this is
        /// Work, Home, Personal, etc
        /// </summary>
        public int PhoneTypeId { get; set; }
    }

    /// <summary>
    /// Represents a web user associated with, or to be added, or updated, for this contact.
    /// </summary>
    public class ContactWebUser
    {
        /// <summary>
        /// The username the contact will use to login to the API and a website.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The password the contact will use to login to the API and a website.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Indicates whether the web user account is active/can login.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
