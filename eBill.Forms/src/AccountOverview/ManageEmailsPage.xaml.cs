/*
 * A Xamarin.Forms page built on BasePage whose layout comes entirely from its build-time compiled
 * XAML.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.AccountOverview;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.AccountOverview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageEmailsPage : BasePage
    {

        public ManageEmailsPage()
        {
            // Loads the XAML layout; without this call the page shows nothing.
            this.InitializeComponent();
            
        }
    }
}
