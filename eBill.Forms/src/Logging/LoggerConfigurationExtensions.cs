/*
 * Adds AppCenter and Debug sink methods to Serilog's WriteTo configuration. Both reject null
 * arguments, build a MessageTemplateTextFormatter from the template and format provider, and
 * register the matching sink with a minimum level that defaults to Verbose.
 */
using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using System;
using Serilog.Formatting.Display;

namespace eBill.Forms.Logging
{
    public static class LoggerConfigurationExtensions
    {
        /// <summary>
        /// Renders output such as "[Information] User signed in"; the l format writes string values
        /// without quotes.
        /// </summary>
        const string DefaultLogOutputTemplate = "[{Level}] {Message:l}";

        public static LoggerConfiguration AppCenter(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, string outputTemplate = DefaultLogOutputTemplate,
            IFormatProvider formatProvider = null)
        {
            if (sinkConfiguration == null) throw new ArgumentNullException("sinkConfiguration");
            if (outputTemplate == null) throw new ArgumentNullException("outputTemplate");
            
            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            // Serilog filters out events below restrictedToMinimumLevel before they reach
            // AppCenterSink.Emit.
            return sinkConfiguration.Sink(new AppCenterSink(formatter), restrictedToMinimumLevel);
        }

        public static LoggerConfiguration Debug(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, string outputTemplate = DefaultLogOutputTemplate,
            IFormatProvider formatProvider = null)
        {
            if (sinkConfiguration == null) throw new ArgumentNullException("sinkConfiguration");
            if (outputTemplate == null) throw new ArgumentNullException("outputTemplate");

            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            // Same setup as AppCenter, but the events are routed to DebugSink.
            return sinkConfiguration.Sink(new DebugSink(formatter), restrictedToMinimumLevel);
        }
    }
}
