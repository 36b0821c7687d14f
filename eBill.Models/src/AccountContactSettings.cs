using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Settings that govern how account contacts are shown and which contact and phone types a customer
/// may pick when adding or editing contacts. The nested types are exposed as part of the wire
/// shape.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1034:Nested types should not be visible")]
public class AccountContactSettings
{
    /// <summary>
    /// Indicates whether to display account contacts given all other settings including if a subscription exists for the provider.
    /// </summary>
    public bool IsContactDisplayEnabled { get; set; }

    /// <summary>
    /// The list of contact types that the customer is allowed to add new contacts for.
    /// </summary>
    public List<ContactType> ContactTypes { get; set; }

    /// <summary>
    /// The list of contact phone types that the customer is allowed to use when updating/adding phone numbers.
    /// At least 1 contact phone type will always be present.
    /// </summary>
    public List<ContactPhoneType> ContactPhoneTypes { get; set; }

    /// <summary>
    /// One selectable contact type. DisplayIndex is one-based, so clients sorting by it should not
    /// expect a zero entry.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class ContactType
    {
        /// <summary>
        /// The contact type id.
        /// </summary>
        public int ContactTypeId { get; set; }

        /// <summary>
        /// The name the customer should recognize the contact type by.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The index, beginning with 1, this contact type should appear alphabetically in a list relative to the other possible contact types.
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// Indicates whether the customer is authorized to add new contacts of this ContactType.
        /// </summary>
        public bool AllowNewContacts { get; set; }

        /// <summary>
        /// Indicates whether the customer is authorized to allow a WebUser to be associated with a new contact of this ContactType;
        /// </summary>
        public bool AllowWebUser { get; set; }
    }

    /// <summary>
    /// One selectable phone type. ToString returns DisplayName so the type can be bound straight
    /// into pickers and lists.
    /// </summary>
    [SuppressMessage("Design", "CA1036:Override methods on comparable types")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class ContactPhoneType
    {
        /// <summary>
        /// The phone type id.
        /// </summary>
        public int PhoneTypeId { get; set; }

        /// <summary>
        /// The name the customer should recognize the phone type by.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The index, beginning with 1, this phone type should appear relative to the other phone types available.
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Returns null when DisplayName is unset.
            return DisplayName;
        }
    }
}
