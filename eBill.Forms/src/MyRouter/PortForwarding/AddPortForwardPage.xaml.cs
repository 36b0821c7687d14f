/*
 * Xamarin.Forms page that is compiled from its XAML, derives from BasePage, and only loads its
 * markup when constructed.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.ViewModels.MyRouter.PortForwarding;

namespace eBill.Forms.MyRouter.PortForwarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPortForwardPage
        : BasePage
    {
        public AddPortForwardPage() {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            this.InitializeComponent();
        }
    }
}
