namespace eBill.Forms.Controls
{
    /// <summary>
    /// What an EnhancedWebViewContainer shows: the busy indicator, the page or the error view.
    /// </summary>
    public enum WebViewState
    {
        Loading,
        Loaded,
        Errored
    }
}
