/*
 * Builds Flurl requests against the company's API root. The company URL and the token are read
 * from the current app state each time a request is built, so a change of company or login applies
 * to the next request. Authenticated requests add a Bearer header to the anonymous form.
 */
using Flurl;
using Flurl.Http;
using RaltaTix.Redux;
using IS.Essentials;
using eBill.ViewModels.ReduxStates;

namespace eBill.ViewModels.Utilities
{
    public class HttpSettings : IHttpSettings
    {
        public StateRetriever<AppState> StateRetriever { get; }
        public IAppVersionInfo AppVersionInfo { get; }
        public IDeviceInfo DeviceInfo { get; }
        private string CompanyUrl => StateRetriever.Invoke().CompanyInfoState.CompanyUrl;
        private string Token => StateRetriever.Invoke().UserInfoState.Token;

        public HttpSettings(StateRetriever<AppState> stateRetriever, IAppVersionInfo appVersionInfo, IDeviceInfo deviceInfo)
        {
            StateRetriever = stateRetriever;
            AppVersionInfo = appVersionInfo;
            DeviceInfo = deviceInfo;
        }

        // Base URL query - for queries before the user logs in
        public IFlurlRequest GetAnonymousRequest() => CompanyUrl
            .AppendPathSegments("api")
            .WithHeader("User-Agent", GetUserAgent());

        // All other queries
        public IFlurlRequest GetAuthenticatedRequest() => CompanyUrl
            .AppendPathSegments("api")
            .WithHeader("User-Agent", GetUserAgent())
            .WithHeader("Authorization", $"Bearer {Token}");

        /// <summary>
        /// Format: an app label with the version, then in parentheses the OS name and version, a
        /// semicolon, and the manufacturer and model separated by a comma.
        /// </summary>
        private string GetUserAgent() => $"eBill Mobile App/{AppVersionInfo.CurrentVersion} ({DeviceInfo.OperatingSystemName} {DeviceInfo.OperatingSystemVersion}; {DeviceInfo.Manufacturer}, {DeviceInfo.Model})";
    }
}
