/*
 * Code-behind for a XAML-declared page; the XAML is compiled at build time, and construction only
 * loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Security
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordAndSecurityPage : BasePages.BasePage
    {
        public PasswordAndSecurityPage()
        {
            // Builds the XAML-declared elements; named elements are null until this call runs.
            InitializeComponent();
        }
    }
}
