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
    }
}
