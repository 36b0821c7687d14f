using Flurl.Http;

namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// Builds requests to the current company's API, with or without the user's token.
    /// </summary>
    public interface IHttpSettings
    {
        IFlurlRequest GetAnonymousRequest();

        IFlurlRequest GetAuthenticatedRequest();
    }
}
