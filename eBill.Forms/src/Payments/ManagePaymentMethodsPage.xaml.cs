/*
 * Shows payment options in a bindable layout and builds each item from a card template that
 * receives this page as its parent.
 */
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
            // This must run first so that PaymentOptionsLayout exists before its item template is
            // set.
            InitializeComponent();
            // The payment card template looks its resources up in this page first.
            BindableLayout.SetItemTemplate(PaymentOptionsLayout, new DataTemplate(new PaymentCardTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
        }

        private sealed partial class PaymentCardTemplate
        {
            /// <summary>
            /// The constructor fills this with the page.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
