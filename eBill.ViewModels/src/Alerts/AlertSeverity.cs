namespace eBill.ViewModels.Alerts
{
    /// <summary>
    /// How an alert bubble is coloured. The server's custom message severity is parsed by name
    /// ("Info", "Warning", "Error", "Primary").
    /// </summary>
    public enum AlertSeverity
    {
        Primary,
        Success,
        Info,
        Warning,
        Danger,

        Error = Danger
    }
}
