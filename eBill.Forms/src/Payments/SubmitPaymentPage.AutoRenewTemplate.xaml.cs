/*
 * Builds the item template for auto-renew rows on the payment page, turning each bound item into a
 * settings row titled by its Service with a description made from its renewal day and price; also
 * declares a plain Height holder.
 */
using eBill.Forms.BasePages;
using eBill.Forms.Converters;
using IS.Redux;
using IS.Redux.Forms;
using IS.Redux.Navigation;
using IS.Widgets.Views.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Payments
{
	public partial class SubmitPaymentPage : BasePage
	{
		 private static DataTemplate CreateAutoRenewItemTemplate()
		 {
			 // The factory runs once per item, so each row gets its own bindings.
			 return new DataTemplate(() =>
			 {
				 var row = new SettingsRow();
				 row.SetBinding(SettingsRow.TitleProperty, new Binding("Service"));

				 // The StringFormat placeholders follow the Bindings order: {0} is the converted
				 // renewal day and {1} the currency-formatted price, so reordering the bindings
				 // changes the sentence.
				 var description = new MultiBinding
				 {
					 StringFormat = "Your payment method will be charged {1} on the {0} day of the month.",
					 Bindings =
					 {
						 new Binding("PrepayRenewalDay", converter: new OrdinalNumberConverter()),
						 new Binding("Price", stringFormat: "{0:C}")
					 }
				 };
				 row.SetBinding(SettingsRow.DescriptionProperty, description);

				 return row;
			 });
		 }
	}

	public class HeightChanged
	{
		public HeightChanged()
		{
		}

		public double Height { get; set; }
	}
}
