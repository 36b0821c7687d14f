namespace eBill.ViewModels.Base
{
    /// <summary>
    /// Where a screen's data stands. The second names are those the pages switch on.
    /// </summary>
    public enum LoadState
    {
        None = 0,
        NotLoaded,
        Loading,
        SecondaryLoading,
        Loaded,
        NoData,
        Errored,

        Empty = NotLoaded,
        Processing = SecondaryLoading,
        Saving = SecondaryLoading,
        Complete = Loaded,
        Valid = Loaded,
        Error = Errored
    }
}
