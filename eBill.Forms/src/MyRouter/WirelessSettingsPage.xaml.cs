/*
 * Code-behind for a page derived from BasePage whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.ViewModels.Utilities;

namespace eBill.Forms.MyRouter
{
    using BasePages;
    using Behaviors;

    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class WirelessSettingsPage : BasePage
    {
        public WirelessSettingsPage()
        {
            // Builds the controls declared in the page's XAML; skipping it leaves the page empty.
            InitializeComponent();
        }
    }
}
