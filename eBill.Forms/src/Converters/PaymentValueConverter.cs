/*
 * Formats an amount as current-culture currency; negative amounts show their absolute value
 * followed by "Credit".
 */
using System;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class PaymentValueConverter : ConverterBase<decimal, string>
    {
        protected override string Convert(decimal value)
        {
            return value >= 0 ? value.ToString("C") : $"{Math.Abs(value):C} Credit";
        }
    }
}
