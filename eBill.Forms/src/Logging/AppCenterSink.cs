/*
 * Forwards Serilog events to App Center. Each event is rendered with the injected formatter and
 * merged with its properties into a string dictionary. That dictionary is sent as an Analytics
 * event named by the event's Name property, and events carrying an exception are also reported
 * through Crashes.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using System.Linq;
using System.IO;

namespace eBill.Forms.Logging
{
    public class AppCenterSink : ILogEventSink
    {
        readonly ITextFormatter _TextFormatter;

        public AppCenterSink(ITextFormatter formatter)
        {
            _TextFormatter = formatter;
        }

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null) throw new ArgumentNullException("logEvent");
            var sw = new StringWriter();
            _TextFormatter.Format(logEvent, sw);
            // message parameter is always present in AppCenter event, therefore pass message in properties as well
            var properties = new Dictionary<string, string>() { { "Message", sw.ToString() }, { "Severity", logEvent.Level.ToString() } };
            foreach (var p in logEvent.Properties.Where(i=> i.Key != "Name"))
            {
                // Message and Severity are added first and never overwritten, so log properties
                // using those keys are dropped.
                if (!properties.ContainsKey(p.Key))
                {
                    var value = p.Value.ToString();

                    // Scalar strings render wrapped in quotes, such as "abc", and the quotes are
                    // stripped so App Center shows abc.
                    properties[p.Key] = value.StartsWith("\"") && value.EndsWith("\"") ? TrimQuotes(value) : value;
                }
            }

            // The event needs a Name property of at least two characters, whose quotes are removed
            // the same way.
            var eventName = TrimQuotes(logEvent.Properties["Name"].ToString());
            if (logEvent.Exception != null)
            {
                Crashes.TrackError(logEvent.Exception, properties);
            }
            
            Analytics.TrackEvent(eventName, properties);
        }
        static string TrimQuotes(string s)
        {
            return s.Substring(1, s.Length - 2);
        }
    }
}
