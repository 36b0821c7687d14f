/*
 * Returns one of three configured objects according to the sign of a decimal; zero uses IsZero
 * when it is set and falls back to IsPositive when IsZero is null.
 */
using IS.Widgets.Converters;
using System;

namespace eBill.Forms.Converters
{
    public class PositivityConverter : ConverterBase<decimal, object>
    {
        public object IsPositive { get; set; }
        public object IsZero { get; set; }
        public object IsNegative { get; set; }
        protected override object Convert(decimal value)
        {
            if (value == decimal.Zero)
                return IsZero ?? IsPositive;

            return value > decimal.Zero ? IsPositive : IsNegative;
        }
    }
}
