namespace eBill.Forms.Controls
{
    /// <summary>
    /// A web view whose page scripts call back into the app; the platform renderer hands each
    /// call, parsed from its JSON, to OnJavascriptInvoked.
    /// </summary>
    public interface IJSWebView
    {
        void OnJavascriptInvoked(JavascriptCallbackArgs callback);
    }
}
