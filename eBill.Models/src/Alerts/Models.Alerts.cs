namespace eBill.Models.Alerts
{
    /// <summary>
    /// Ordered by rising severity.
    /// </summary>
    public enum MessageSeverity
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// NotDefined is 0, the default for unset types.
    /// </summary>
    public enum MessageType
    {
        NotDefined,
        Custom,
        TransactionFee,
        DelinquentNotice,
        AutoPay,
        // Shown inside a page rather than in the alert list.
        Inline
    }
}
