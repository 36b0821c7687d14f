using System.Diagnostics.CodeAnalysis;

namespace eBill.Models.Account;

/// <summary>
/// A contact on the account. IsEditable and IsDeletable control whether the update and delete
/// endpoints may be used. WebUser may be null when the contact has no login. The ContactWebUser
/// nested here carries no password, unlike the one in update requests.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class AccountContact
{
    /// <summary>
    /// The ID to maintain this/updates to this contact with.
    /// </summary>
    public string ContactId { get; set; }
    
    /// <summary>
    /// The type of contact this account contact is.
    /// </summary>
    public int ContactTypeId { get; set; }

    /// <summary>
    /// The name associated with the contact.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Indicates that this contact is the primary contact for the account.
    /// </summary>
    public bool IsPrimary { get; set; }

    /// <summary>
    /// Indicates that this contact may be altered using the contact/update endpoint.
    /// If not, the contact info is view-only from the subscriber's standpoint.
    /// </summary>
    public bool IsEditable { get; set; }

    /// <summary>
    /// Indicates that this contact may be deleted using the contact/delete endpoint.
    /// </summary>
    public bool IsDeletable { get; set; }

    /// <summary>
    /// Provides a user-readable string indicating the type of contact.
    /// </summary>
    public string ContactType { get; set; }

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
    /// </summary>
    public ContactWebUser WebUser { get; set; }

    /// <summary>
    /// Represents a web user associated with this contact.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public class ContactWebUser
    {
        /// <summary>
        /// The username the contact uses to login to the API and websites.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Indicates whether the web user account is active/can login.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Indicates whether the web user is the contact that made the request.
        /// </summary>
        public bool IsCurrentUser { get; set; }
    }
}
