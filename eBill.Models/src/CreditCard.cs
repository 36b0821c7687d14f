using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace eBill.Models;

/// <summary>
/// A saved card as shown to the customer; only the last four digits travel in this model.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class CreditCard
{
    /// <summary>
    /// Encrypted id of the card
    /// </summary>
    public string CreditCardID { get; set; }

    /// <summary>
    /// The card brand
    /// </summary>
    public CreditCardType CardType { get; set; }

    /// <summary>
    /// The name on the card
    /// </summary>
    public string NameOnCard { get; set; }

    /// <summary>
    /// The last 4 digits of the card number.
    /// </summary>
    public string LastFourCardNumber { get; set; }

    /// <summary>
    /// The billing street address on this card.
    /// </summary>
    public string StreetAddress { get; set; }

    /// <summary>
    /// The billing zip code on this card.
    /// </summary>
    public string ZipCode { get; set; }

    /// <summary>
    /// The date that this card will expire on.
    /// </summary>
    public DateTime ExpireDate { get; set; }

    /// <summary>
    /// Indicates whether this credit card is also used for AutoPay
    /// </summary>
    public bool EnrolledInAutoPay { get; set; }

    /// <summary>
    /// Each value equals the character code of the brand's first letter, so 65 is 'A' for American
    /// Express. Changing a value breaks stored or exchanged codes.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum CreditCardType
    {
        /// <summary>
        /// AMEX
        /// </summary>
        AmericanExpress = 65, // ASCII A

        /// <summary>
        /// Discover
        /// </summary>
        Discover = 68, // ASCII D

        /// <summary>
        /// MasterCard
        /// </summary>
        MasterCard = 77, // ASCII M

        /// <summary>
        /// Visa
        /// </summary>
        Visa = 86, // ASCII V
    }
}
