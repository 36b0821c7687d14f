/*
 * XAML-compiled page that loads its layout when constructed and blocks hardware back navigation.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReauthenticationPage : BasePage
	{
		public ReauthenticationPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returning true reports the press as handled, so the page stays on screen.
		/// </summary>
		protected override bool OnBackButtonPressed() => true;
	}
}
