/*
 * Turns a nullable expiry date into "Expired" or "Expires" followed by the full month name and
 * four-digit year in the current culture; null gives an empty string.
 */
using eBill.ViewModels.Extensions;
using IS.Widgets.Converters;
using System;

namespace eBill.Forms.Converters
{
    public class ExpirationDateConverter : ConverterBase<DateTime?, string>
    {
        protected override bool AllowNulls
        {
            get { return true; }
        }

        protected override string Convert(DateTime? value)
        {
            if (!value.HasValue) return string.Empty;
            var status = value.IsExpired() ? "Expired" : "Expires";
            return $"{status} {value.Value:MMMM yyyy}";
        }
    }
}
