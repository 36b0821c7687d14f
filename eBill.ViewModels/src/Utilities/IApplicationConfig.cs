using System;

namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// The build's settings. An empty ID means the user looks up the company; otherwise the ID
    /// names the company the app is branded for.
    /// </summary>
    public interface IApplicationConfig
    {
        string AppName { get; }

        Guid ID { get; }

        string AndroidStoreAddress { get; }

        string AppleStoreAddress { get; }

        /// <summary> The gateway's company lookup by zip code. </summary>
        string CompanyLookupAddress { get; }

        /// <summary> The gateway's company lookup by branding token. </summary>
        string BrandingLookupAddress { get; }
    }
}
