using System;
using System.Globalization;

namespace eBill.ViewModels.Extensions
{
    public static class NumberExtensions
    {
        /// <summary> Whether the text is a number; negatives and decimals count. </summary>
        public static bool IsDouble(this string value) =>
            double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out _);

        /// <summary>
        /// The number in plain decimal form, or an empty string when the text is not a number
        /// (unless throwOnError is set).
        /// </summary>
        public static string ParseDouble(this string value, bool throwOnError)
        {
            if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var number))
                return ((decimal)number).ToString(CultureInfo.CurrentCulture);

            if (throwOnError) throw new FormatException($"'{value}' is not a number.");
            return string.Empty;
        }

        /// <summary> Cuts to the given decimal places without rounding: 12.345 gives 12.34. </summary>
        public static decimal Truncate(this decimal value, int places)
        {
            var factor = (decimal)Math.Pow(10, places);
            return Math.Truncate(value * factor) / factor;
        }

        /// <summary> Reads an amount such as "$1,234.56"; null when it is not an amount. </summary>
        public static decimal? CurrencyStringToDecimal(this string value) =>
            decimal.TryParse(value?.Replace("$", ""), NumberStyles.Currency, CultureInfo.CurrentCulture, out var amount) ? amount : (decimal?)null;
    }
}
