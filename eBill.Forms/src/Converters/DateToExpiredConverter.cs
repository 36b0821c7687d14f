/*
 * Reports whether a nullable date counts as expired through the IsExpired extension, XOR'd with
 * Negate; AllowNulls lets null dates reach that check.
 */
using eBill.ViewModels.Extensions;
using IS.Widgets.Converters;
using System;

namespace eBill.Forms.Converters
{
    public class DateToExpiredConverter : ConverterBase<DateTime?, bool>
    {
        protected override bool AllowNulls
        {
            get { return true; }
        }

        public bool Negate { get; set; }
        protected override bool Convert(DateTime? value)
        {
            return value.IsExpired() ^ Negate;
        }
    }
}
