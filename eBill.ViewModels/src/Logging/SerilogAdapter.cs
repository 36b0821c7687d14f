namespace eBill.ViewModels.Logging
{
    using global::Serilog;
    using Extensions;
    using RaltaTix.Functional;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Serilog
    /// </summary>
    /// <typeparam name="T"> Type of thing we adapt for. </typeparam>
    /// <seealso cref="ILogger" />
    [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "Used at runtime in dependency resolution")]
    public class SerilogAdapter<T> : ILogger
    {
        /// <summary>
        /// Gets the name of the context.
        /// </summary>
        /// <value>
        /// The name of the context.
        /// </value>
        public string ContextName { get; } = typeof(T).GetFriendlyName();

        /// <summary>
        /// Built once per closed generic type, with SourceContext fixed to the friendly name of T.
        /// </summary>
        private readonly global::Serilog.ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerilogAdapter{T}"/> class.
        /// </summary>
        public SerilogAdapter()
        {
            // ReSharper disable once PossibleNullReferenceException
            _Logger = global::Serilog.Log.Logger.ForContext("SourceContext", ContextName, destructureObjects: false);
        }

        /// <summary>
        /// Log Entries
        /// </summary>
        /// <param name="entry">The entry.</param>
        public void Log(LogEntry entry)
        {
            // Name is attached as a property on every event, so entries can be filtered by their
            // logical event name as well as by source.
            global::Serilog.ILogger logger = _Logger.ForContext("Name", entry.Name, false);

            if (entry.Exception is not null)
            {
                // The exception also goes to Write below; this extra property copy keeps it
                // available to sinks that read only properties.
                logger = logger.ForContext("Exception", entry.Exception, false);
            }

            logger.Write(GetLogEventLevel(entry.Severity), entry.Exception, entry.Message, entry.PropertyValues);
        }

        private Serilog.Events.LogEventLevel GetLogEventLevel(LogSeverity severity)
        {
            switch (severity)
            {
                case LogSeverity.Debug:         return Serilog.Events.LogEventLevel.Debug;
                case LogSeverity.Information:   return Serilog.Events.LogEventLevel.Information;
                case LogSeverity.Warning:       return Serilog.Events.LogEventLevel.Warning;
                case LogSeverity.Error:         return Serilog.Events.LogEventLevel.Error;
                case LogSeverity.Fatal:         return Serilog.Events.LogEventLevel.Fatal;
                default:
                    // A severity added later without a mapping throws here rather than being
                    // logged at some guessed level.
                    throw new ArgumentOutOfRangeException(nameof(severity), severity, null);
            }
        }
    }
}
