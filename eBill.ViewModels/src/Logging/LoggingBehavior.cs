namespace eBill.ViewModels.Logging
{
    using RaltaTix.Redux;
    using MediatR;
    using Serilog;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using static Logging.LoggingExtensionMethods;

    /// <summary>
    /// Request Pipeline that logs how long requests take
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "Used at Runtime")]
    public class LoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
    {
        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        public ILogger Logger { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingBehavior{TRequest, TResponse}"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public LoggingBehavior(
            ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Pipeline handler. Perform any additional behavior and await the <paramref name="next"/> delegate as necessary
        /// </summary>
        /// <param name="request">Incoming request</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="next">Awaitable delegate for the next action in the pipeline, either the next pipeline behavior or the request handler</param>
        /// <returns>Awaitable task returning the <typeparamref name="TResponse"/></returns>
        public async Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken, RequestHandlerDelegate<TResponse> next)
        {
            // Captured before awaiting, because the continuation may resume on another thread once
            // ConfigureAwait(false) is used.
            var thread = ThreadHelper.IsOnMainThread ? "Main Thread" : Environment.CurrentManagedThreadId.ToString();
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // ConfigureAwait(false) lets the timing and logging run off the caller's context;
                // nothing after this await needs the UI thread.
                var response = await next().ConfigureAwait(false);

                stopWatch.Stop();
                // Duration is formatted to three decimals, so 12.3456 ms is logged as 12.346.
                Logger.Information("RequestHandled", "Handled in {Duration:0.000} ms on {Thread}", stopWatch.Elapsed.TotalMilliseconds, thread);

                return response;
            }
            catch (Exception exception)
            {
                stopWatch.Stop();
                // The exception is passed before the property values, so it binds to the Exception
                // overload rather than becoming the first template value.
                Logger.Warning("RequestException", "Exception thrown in {Duration:0.000} ms", exception, stopWatch.Elapsed.TotalMilliseconds);
                // A bare throw keeps the original stack trace; the behaviour only observes
                // failures and never swallows them.
                throw;
            }
        }
    }

    /// <summary>
    /// Logging Extensions
    /// </summary>
    public static class LoggingExtensionMethods
    {
        #region Debug
        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Debug(this ILogger logger, string name, string message, params object[] properyValues)
        {
            // Passing null picks the Exception overload, so the params array reaches the entry
            // unchanged instead of being wrapped inside another array.
            Debug(logger, name, message, null, properyValues);
        }

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Debug(this ILogger logger, string name, string message, Exception exception, params object[] properyValues)
        {
            // Every public overload funnels into Log, so the severity is the only thing that
            // differs between these methods.
            Log(logger, LogSeverity.Debug, name, message, exception, properyValues);
        }

        #endregion

        #region Information
        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Information(this ILogger logger, string name, string message, params object[] properyValues)
        {
            Information(logger, name, message, null, properyValues);
        }

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Information(this ILogger logger, string name, string message, Exception exception, params object[] properyValues)
        {
            Log(logger, LogSeverity.Information, name, message, exception, properyValues);
        }
        #endregion

        #region Warning
        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Warning(this ILogger logger, string name, string message, params object[] properyValues)
        {
            Warning(logger, name, message, null, properyValues);
        }

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Warning(this ILogger logger, string name, string message, Exception exception, params object[] properyValues)
        {
            Log(logger, LogSeverity.Warning, name, message, exception, properyValues);
        }
        #endregion

        #region Error
        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Error(this ILogger logger, string name, string message, params object[] properyValues)
        {
            Error(logger, name, message, null, properyValues);
        }

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Error(this ILogger logger, string name, string message, Exception exception, params object[] properyValues)
        {
            Log(logger, LogSeverity.Error, name, message, exception, properyValues);
        }
        #endregion

        #region Fatal
        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Fatal(this ILogger logger, string name, string message, params object[] properyValues)
        {
            Fatal(logger, name, message, null, properyValues);
        }

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="properyValues">The propery values.</param>
        public static void Fatal(this ILogger logger, string name, string message, Exception exception, params object[] properyValues)
        {
            Log(logger, LogSeverity.Fatal, name, message, exception, properyValues);
        }
        #endregion

        /// <summary>
        /// Logs the specified severity.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="name">The name.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="properyValues">The propery values.</param>
        private static void Log(ILogger logger, LogSeverity severity, string name, string message, Exception exception, params object[] properyValues)
        {
            // The entry is built here, so any ILogger implementation receives the name, template,
            // exception and values as separate fields.
            logger.Log(new LogEntry(severity, name, message, exception, properyValues));
        }
    }
}
