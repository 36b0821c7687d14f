/*
 * Code-behind for a build-time-compiled XAML page, deriving from BasePage, that only loads its
 * markup.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Deposits
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DepositsPage : BasePage
	{
		public DepositsPage()
		{
			// Creates the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
