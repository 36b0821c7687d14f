using Xamarin.Forms;

namespace eBill.Forms.Plugins
{
    /// <summary>
    /// A platform service: renders the elements stacked top to bottom into one PNG, or returns
    /// null when they cannot be drawn.
    /// </summary>
    public interface IViewCapturer
    {
        byte[] Capture(params VisualElement[] elements);
    }
}
