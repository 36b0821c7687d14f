/*
 * Picks the SuccessColor app resource for positive amounts and DangerColor for zero or negative
 * ones; both resources must exist as hex strings.
 */
using IS.Widgets.Converters;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class PaymentAmountToColorConverter : ConverterBase<decimal, Color> 
    {
        protected override Color Convert(decimal value)
        {
            var successColorHex = Application.Current.Resources["SuccessColor"];

            return value > 0 ? Color.FromHex((string)successColorHex) : Color.FromHex((string)Application.Current.Resources["DangerColor"]);
        }
    }
}
