using Xamarin.Forms;

namespace IS.Widgets.Resources
{
    /// <summary>
    /// The widgets' shared resources, merged into the application's; the widgets here set their
    /// look in code, so it holds no entries.
    /// </summary>
    public class WidgetsResources : ResourceDictionary
    {
    }
}
