/*
 * Attaches an IsConnected boolean to each log event, true only when the device reports internet
 * access; an IsConnected property already on the event is kept.
 */
using Xamarin.Essentials;
using Serilog.Core;
using Serilog.Events;

namespace eBill.Forms.Logging
{
    public class ConnectivityEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var connectivity = propertyFactory.CreateProperty("IsConnected", Connectivity.NetworkAccess == NetworkAccess.Internet);
            if (connectivity != null) logEvent.AddPropertyIfAbsent(connectivity);
        }
    }
}
