namespace eBill.ViewModels.Initialization
{
    /// <summary>
    /// Whether the account data is loading, ready or failed; the page also names the server's
    /// account conditions.
    /// </summary>
    public enum AccountState
    {
        Loading,
        Ready,
        Errored,
        Active,
        AmountDue,
        PastDueAccount,
        AccountClosed,
        AccountClosedAmountDue,
        InvalidState,
        InternalOnly,
        Suspend,
        Unauthorized
    }
}
