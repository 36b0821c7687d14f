/*
 * Formats a nullable int as an English ordinal such as 1st, 22nd or 113th; null gives an empty
 * string.
 */
using System;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class OrdinalNumberConverter : ConverterBase<int?, string>
    {
        protected override bool AllowNulls => true;

        protected override string Convert(int? value)
        {
            if (!value.HasValue)
                return string.Empty;

            // Teens always take "th": 112 % 100 is 12, so the result is 112th, not 112nd.
            if (value % 100 >= 11 && value % 100 <= 13)
                return $"{value}th";
            
            return (value % 10) switch
            {
                1 => $"{value}st",
                2 => $"{value}nd",
                3 => $"{value}rd",
                _ => $"{value}th",
            };
        }
    }
}
