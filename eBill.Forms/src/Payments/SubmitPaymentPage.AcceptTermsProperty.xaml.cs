/*
 * Declares a bindable property on the page that holds an ICommand, so bindings can supply it.
 */
using System.Windows.Input;
using eBill.Forms.BasePages;
using Xamarin.Forms;

namespace eBill.Forms.Payments {
	
	public partial class SubmitPaymentPage : eBill.Forms.BasePages.BasePage {
		
		/// <summary>
		/// No default value or change callback is passed, so the property stays null until set or
		/// bound.
		/// </summary>
		public static readonly BindableProperty AcceptTermsCommandProperty = BindableProperty.Create(nameof(AcceptTermsCommand), typeof(ICommand), typeof(SubmitPaymentPage));
	}
}
