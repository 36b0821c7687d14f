using eBill.Forms.BasePages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagePaymentMethodsPage : BasePage
    {
        public ManagePaymentMethodsPage()
        {
            // Builds the layout from XAML; named controls are null before this.
            InitializeComponent();
            // The payment card (bm) looks its resources up in this page first.
            BindableLayout.SetItemTemplate(PaymentOptionsLayout, new DataTemplate(new bm { parentValues = new object[] { this } }.LoadDataTemplate));
        }

        private sealed partial class bm
        {
            internal object[] parentValues;
        }
    }
}
