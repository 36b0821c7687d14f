/*
 * Xamarin.Forms page whose visible content is defined entirely by its XAML markup.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.PortForwarding
{
    public partial class PortForwardPage : BasePage

    {
        public PortForwardPage()
        {
            // Loads the XAML layout; without this call the page has no content.
            this.InitializeComponent();
        }
    }
}
