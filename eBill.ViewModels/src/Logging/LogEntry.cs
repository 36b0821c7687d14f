namespace eBill.ViewModels.Logging
{
    using System;

    /// <summary>
    /// Log Entries
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Gets the severity.
        /// </summary>
        /// <value>
        /// The severity.
        /// </value>
        public LogSeverity Severity { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception? Exception { get; }

        /// <summary>
        /// Gets the property values.
        /// </summary>
        /// <value>
        /// The property values.
        /// </value>
        public object[] PropertyValues { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LogEntry"/> class.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="propertyValues">The property values.</param>
        public LogEntry(LogSeverity severity, string name, string message, Exception? exception = null, params object[] propertyValues)
        {
            Severity = severity;
            Name = name;
            Message = message;
            Exception = exception;
            // The array is stored as given; callers that pass no values get an empty array from
            // params, not null.
            PropertyValues = propertyValues;
        }
    }
}
