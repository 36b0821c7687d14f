/*
 * Bundles the site-wide settings a client loads: company name and links, password rules, themes,
 * registration, contact and bill insert details, policy and terms HTML, feature switches, router
 * and invoice options, and custom menus and messages.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1056:URI properties should not be strings")]
public class SiteSettingsResponse
{
    public string CompanyName { get; set; }

    public string CompanyHomePageUrl { get; set; }

    public string CompanyECommSite { get; set; }

    public PasswordRequirements PasswordRequirements { get; set; }

    public StyleGuide StyleGuide { get; set; }

    public RegistrationSettings RegistrationSettings { get; set; }

    public CompanyContact CompanyContact { get; set; }

    public BillStuffer BillStuffer { get; set; }

    public string PrivacyPolicyHtml { get; set; }

    public string TermsAndConditionsHtml { get; set; }

    public bool TroubleTicketEnabled { get; set; }

    public bool DirectoryEnabled { get; set; }

    /// <summary>
    /// Controls whether contacts are displayed and which contact and phone types are allowed;
    /// NewContactUpdateRequest.ContactTypeId must be one of its ContactTypes.
    /// </summary>
    public AccountContactSettings AccountContactSettings { get; set; }

    /// <summary>
    /// Determines what features are available based on version
    /// </summary>
    public ApiVersionFeatureSet FeatureSet { get; set; }

    /// <summary>
    /// Holds the list of known application ports.
    /// </summary>
    public MyRouterSettings MyRouterSettings { get; set; }

    public InvoicePreferenceSettings InvoicePreferenceSettings { get; set; }

    /// <summary>
    /// Starts as an empty list, so it stays non-null unless something assigns null.
    /// </summary>
    [SuppressMessage("Design", "CA2227:Collection properties should be read only")]
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<CustomMenuOption> CustomMenuOptions { get; set; } = new List<CustomMenuOption>();

    /// <summary>
    /// Also starts as an empty list, like CustomMenuOptions.
    /// </summary>
    [SuppressMessage("Design", "CA2227:Collection properties should be read only")]
    [SuppressMessage("Design", "CA1002:Do not expose generic lists")]
    public List<CustomMessage> CustomMessages { get; set; } = new List<CustomMessage>();
}
