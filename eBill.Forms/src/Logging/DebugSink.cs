/*
 * Serilog sink that stores the formatter passed by LoggerConfigurationExtensions.Debug; its Emit
 * body is empty, so events routed to it produce no output.
 */
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Xamarin.Essentials;
using Serilog.Formatting.Display;

namespace eBill.Forms.Logging
{
    public class DebugSink : ILogEventSink
    {
        readonly ITextFormatter _TextFormatter;

        public DebugSink(ITextFormatter formatter)
        {
            _TextFormatter = formatter;
        }

        public void Emit(LogEvent logEvent)
        {
         
        }
        static string TrimQuotes(string s)
        {
            return s.Substring(1, s.Length - 2);
        }
    }
}
