/*
 * Code-behind for a Xamarin.Forms page derived from BasePage, with its XAML compiled at build
 * time.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.AccountRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishRegistrationPage : BasePage
    {
        public FinishRegistrationPage()
        {
            // Builds the XAML-defined layout; named elements stay unset until this returns.
            InitializeComponent();
        }
    }
}
