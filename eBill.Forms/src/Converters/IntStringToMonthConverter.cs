/*
 * Parses a numeric string such as "3" and returns that month's full name in the current culture;
 * non-numeric text throws.
 */
using System;
using System.Globalization;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class IntStringToMonthConverter : ConverterBase<string, string>
    {
        protected override string Convert(string value)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(int.Parse(value));
        }
    }
}
