/*
 * Code-behind for a XAML-compiled page derived from a shared base page; it only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.LANSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LANSettingsPage : BasePages.BasePage
    {
        public LANSettingsPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
