using Flurl;
using Flurl.Http;

namespace eBill.ViewModels.Extensions
{
    public static class FlurlExtensions
    {
        /// <summary> Asks for a JSON response. </summary>
        public static IFlurlRequest WithJsonAccept(this IFlurlRequest request) =>
            request.WithHeader("Accept", "application/json");

        public static IFlurlRequest WithJsonAccept(this Url url) =>
            new FlurlRequest(url).WithJsonAccept();

        /// <summary> Marks the body as JSON. </summary>
        public static IFlurlRequest WithJsonContent(this IFlurlRequest request) =>
            request.WithHeader("Content-Type", "application/json");

        /// <summary>
        /// The mobile gateway's API key, sent in the same header as the registration calls' keys.
        /// </summary>
        public static IFlurlRequest WithMGApiKey(this IFlurlRequest request) =>
            request.WithHeader("IS-ApiKey", "<MG_API_KEY>");
    }
}
