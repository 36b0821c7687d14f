using eBill.Forms.BasePages;
using IS.AppBases.VM;
using IS.Essentials.Interfaces;
using IS.Widgets.Navigation;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.UI.Views.Options;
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
			// Loads the separately declared layout; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
