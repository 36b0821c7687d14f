/*
 * Backs a Xamarin.Forms page whose layout comes from compiled XAML, with shared behavior inherited
 * from BasePage.
 */
using eBill.Forms.BasePages;
using IS.AppBases.VM;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Payments
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BeginBillPayPage : BasePage
	{
		public BeginBillPayPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
