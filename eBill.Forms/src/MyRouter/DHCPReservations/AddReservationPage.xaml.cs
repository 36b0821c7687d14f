/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML, adding no logic of its
 * own.
 */
using eBill.ViewModels.MyRouter.DHCPReservations;
using eBill.Forms.BasePages;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.DHCPReservations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddReservationPage : BasePage
	{
		public AddReservationPage ()
		{
			// Builds the controls declared in XAML; without it the page shows nothing.
			InitializeComponent ();
		}
	}
}
