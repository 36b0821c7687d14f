namespace eBill.ViewModels.Logging
{
    /// <summary>
    /// Writes log entries; the Debug/Information/... helpers are in LoggingExtensionMethods.
    /// </summary>
    public interface ILogger
    {
        void Log(LogEntry entry);
    }

    public enum LogSeverity
    {
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }
}
