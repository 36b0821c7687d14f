/*
 * Code-behind for a page built from compiled XAML and derived from BasePage.
 */
using eBill.Forms.BasePages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.AutoPay
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageAutoPayPage : BasePage
	{
		public ManageAutoPayPage()
		{
			// Builds the XAML-defined view, so named elements exist only after this call.
			InitializeComponent();
		}
	}
}
