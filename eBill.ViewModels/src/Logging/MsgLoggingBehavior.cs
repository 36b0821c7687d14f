namespace eBill.ViewModels.Logging
{
    using Extensions;
    using RaltaTix.Functional;
    using RaltaTix.Redux;
    using MediatR;
    using static Logging.LoggingExtensionMethods;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Message Pipeline that logs what we are doing
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "Used at Runtime")]
    public class MsgLoggingBehavior<TMsg, TState> : IMsgPipeline<TMsg, TState>
        where TMsg : IMsg
    {
        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        public ILogger Logger { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MsgLoggingBehavior{TMsg, TState}"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public MsgLoggingBehavior(
            ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Pipeline handler. Perform any additional behavior and await the <paramref name="next" /> delegate as necessary
        /// </summary>
        /// <param name="msg">The Message.</param>
        /// <param name="current">The Current State.</param>
        /// <param name="next">The Next.</param>
        /// <returns>
        /// The Awaitable Response
        /// </returns>
        public TState Handle(TMsg msg, TState current, MsgHandlerDelegate<TMsg, TState> next)
        {
            // Timing starts before the type name is resolved, so the name lookup is included in
            // the logged duration.
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();
            var messageName = typeof(TMsg).GetFriendlyName();

            try
            {
                // The handler runs synchronously, so the logged time covers only the state
                // reduction and not any reactive work it triggers.
                var response = next(msg, current);

                stopWatch.Stop();
                Logger.Information("MsgHandled", "Handled {Msg} in {Duration:0.000} ms", messageName, stopWatch.Elapsed.TotalMilliseconds);

                return response;
            }
            catch (Exception exception)
            {
                stopWatch.Stop();
                // The message name is the first template value, and the exception sits in front of
                // it so it is not consumed as a property.
                Logger.Warning("MsgException", "Exception thrown for {Msg} in {Duration:0.000} ms", exception, messageName, stopWatch.Elapsed.TotalMilliseconds);
                throw;
            }
        }
    }
}
