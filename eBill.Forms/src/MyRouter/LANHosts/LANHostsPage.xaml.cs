/*
 * Code-behind for a page whose XAML is compiled at build time, deriving from BasePage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.Forms.BasePages;

namespace eBill.Forms.MyRouter.LANHosts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LANHostsPage : BasePage
    {
        public LANHostsPage()
        {
            // Builds the controls defined in XAML; named elements are unset before this runs.
            InitializeComponent();
        }
    }
}
