/*
 * Code-behind for a page compiled from XAML that derives from BasePage and adds no logic of its
 * own.
 */
using eBill.Forms.BasePages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Invoices
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoicesPage : BasePage
	{
		/// <summary>
		/// Builds the controls declared in the page's XAML markup.
		/// </summary>
		public InvoicesPage () => InitializeComponent (); 
	}
}
