/*
 * Holds application settings as plain settable properties: a name, a Guid identifier and four
 * address strings, with no defaults or validation.
 */
using System;

namespace eBill.ViewModels.Utilities
{
    public class ApplicationConfig : IApplicationConfig
    {
        public string AppName { get; set; }
        public Guid ID { get; set; }
        public string AndroidStoreAddress { get; set; }
        public string AppleStoreAddress { get; set; }
        public string CompanyLookupAddress { get; set; }
        public string BrandingLookupAddress { get; set; }
    }
}
