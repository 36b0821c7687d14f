/*
 * Binds a nullable long to text both ways. Null shows as empty text. Blank text converts back to
 * null, and other text goes through long.Parse, which throws on non-numeric input.
 */
using System;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class NumberBindingFromStringConverter : ConverterBase<long?, string>
    {
        protected override bool AllowNulls => true;

        protected override string Convert(long? value) => $"{value}";

        protected override long? ConvertBack(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? (long?)null : long.Parse(value);
        }
    }
}
