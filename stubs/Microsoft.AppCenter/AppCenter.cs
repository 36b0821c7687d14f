// Stand-in for Microsoft App Center (packages Microsoft.AppCenter, Microsoft.AppCenter.Analytics
// and Microsoft.AppCenter.Crashes): nothing is sent anywhere; each call is written to the trace
// log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The app secret is ignored here, while App Center's Start uses it to choose the app that
        /// receives the data.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) =>
            Trace.WriteLine($"AppCenter started: {string.Join(", ", services.Select(s => s.Name))}");

        internal static string Describe(IDictionary<string, string> properties) =>
            properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Trace.WriteLine($"AppCenter event {name}: {AppCenter.Describe(properties)}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Trace.WriteLine($"AppCenter error {exception}: {AppCenter.Describe(properties)}");
    }
}
