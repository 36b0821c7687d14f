/*
 * Holds the company-wide settings the app shows: contact details, logo URLs, on/off flags for
 * contacts, directory and trouble reporting, password rules, notices, custom messages, themes and
 * extra menu options. Every property is get-only and set once by the constructor, so any change
 * means building a new instance with all twenty-two values. The default instance from
 * InitialStateProducer starts with empty strings, empty lists, false flags and a
 * SiteSettingsLoadState of Loaded.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Notices;
using RaltaTix.Functional;

namespace eBill.ViewModels.ReduxStates
{
    public class CompanyInfoState
    {
        public string Address { get; }
        public string CompanyName { get; }
        public string CompanyUrl { get; }
        public string CompanyHomePage { get; }
        public string CompanyECommSite { get; }
        public bool ContactsEnabled { get; }
        public string DarkCompanyLogoUrl { get; }
        public bool DirectoryEnabled { get; }
        public string EmailAddress { get; }
        public string LightCompanyLogoUrl { get; }
        public bool LoadingBillStuffer { get; }

        /// <summary>
        /// OldNoticeFound is a separate flag that this constructor sets independently; nothing here
        /// keeps it in step with this list.
        /// </summary>
        public Lst<NoticeWrapper> Notices { get; }
        public string PasswordExplanation { get; }
        /// <summary>
        /// Stored as plain text; nothing in this class compiles or checks the pattern.
        /// </summary>
        public string PasswordRegex { get; }
        public string PhoneNumber { get; }
        public LoadState SiteSettingsLoadState { get; }

        public Lst<CustomMessage> CustomMessages { get; }

        public Lst<Models.StyleGuide.Theme> Themes { get; }

        public Lst<CustomMenuOption> AdditionalMenuOptions { get; }
        public bool TroubleEnabled { get; }
        /// <summary>
        /// Starts as null in the default state, while the list properties start as empty lists, so
        /// readers must handle null until real settings are set.
        /// </summary>
        public InvoicePreferenceSettings InvoicePreferences { get; }
        public bool OldNoticeFound { get; }

        /// <summary>
        /// Arguments are positional and many share a type (eleven strings, five bools), so swapping
        /// two of them still compiles; keep the order in step with
        /// InitialStateProducer.GetAppInfoState.
        /// </summary>
        public CompanyInfoState(
            string address,
            string companyName,
            string companyUrl,
            string companyHomePage,
            string companyECommSite,
            bool contactsEnabled,
            string darkCompanyLogoUrl,
            bool directoryEnabled,
            string emailAddress,
            string lightCompanyLogoUrl,
            bool loadingBillStuffer,
            Lst<NoticeWrapper> notices,
            string passwordExplanation,
            string passwordRegex,
            string phoneNumber,
            LoadState siteSettingsLoadState,
            Lst<CustomMessage> customMessages,
            Lst<Models.StyleGuide.Theme> themes,
            Lst<CustomMenuOption> additionalMenuOptions,
            bool troubleEnabled,
            InvoicePreferenceSettings invoicePreferences,
            bool oldNoticeFound)
        {
            Address = address;
            CompanyName = companyName;
            CompanyUrl = companyUrl;
            CompanyHomePage = companyHomePage;
            CompanyECommSite = companyECommSite;
            ContactsEnabled = contactsEnabled;
            DarkCompanyLogoUrl = darkCompanyLogoUrl;
            DirectoryEnabled = directoryEnabled;
            EmailAddress = emailAddress;
            LightCompanyLogoUrl = lightCompanyLogoUrl;
            LoadingBillStuffer = loadingBillStuffer;
            Notices = notices;
            PasswordExplanation = passwordExplanation;
            PasswordRegex = passwordRegex;
            PhoneNumber = phoneNumber;
            SiteSettingsLoadState = siteSettingsLoadState;
            CustomMessages = customMessages;
            Themes = themes;
            AdditionalMenuOptions = additionalMenuOptions;
            TroubleEnabled = troubleEnabled;
            InvoicePreferences = invoicePreferences;
            OldNoticeFound = oldNoticeFound;
        }
    }
}
