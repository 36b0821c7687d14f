/*
 * XAML page built on BasePage, with its markup compiled at build time.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.IPRestrictions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IPRestrictionsPage : BasePage
    {
        public IPRestrictionsPage()
        {
            // Creates the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
