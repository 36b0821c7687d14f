/*
 * Code-behind that builds this BasePage-derived page from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using eBill.Forms;
using eBill.Forms.BasePages;
using eBill.ViewModels.Invoices;

namespace eBill.Forms.Invoices
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoicePreferencesPage : BasePage
	{
		public InvoicePreferencesPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
