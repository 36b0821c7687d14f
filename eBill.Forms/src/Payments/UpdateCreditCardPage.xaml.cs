/*
 * Code-behind for a compiled XAML page derived from BasePage, whose constructor just builds the
 * markup-defined layout.
 */
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using eBill.Forms.BasePages;
using eBill.ViewModels.Payments;

namespace eBill.Forms.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateCreditCardPage : BasePage
    {
        public UpdateCreditCardPage()
        {
            // Builds the XAML-declared controls; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
