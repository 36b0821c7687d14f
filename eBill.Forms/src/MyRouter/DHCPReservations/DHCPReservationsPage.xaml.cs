/*
 * Declares a compiled-XAML page derived from BasePage; its constructor only builds the controls
 * declared in its XAML.
 */
using eBill.Forms.BasePages;
using IS.Redux;
using Reactive.Bindings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.DHCPReservations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DHCPReservationsPage : BasePage
    {
        public DHCPReservationsPage()
        {
            // Must run before any element named in the XAML is accessed.
            InitializeComponent();
        }
    }
}
