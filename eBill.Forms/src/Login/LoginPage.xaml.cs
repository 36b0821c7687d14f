/*
 * Code-behind for a BasePage-derived page whose layout comes entirely from compiled XAML.
 */
using eBill.Forms.BasePages;

using Xamarin.Forms.Xaml;

namespace eBill.Forms.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        public LoginPage()
        {
            // Builds the XAML-defined elements, which stay null until this call.
            InitializeComponent();
        }
    }
}
