/*
 * Formats a byte count as a decimal-unit string rounded to two places: MB above one million, KB
 * above one thousand, Bytes otherwise.
 */
using System;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class BytesToBiggerConverter : ConverterBase<long, string>
    {
        protected override string Convert(long value)
        {
            var postfix = "Bytes";
            var amount = (double) value;
            var threshold = 1000000;
            // Both boundaries are strict, so exactly 1000000 stays in KB as "1000 KB", while
            // 2500000 gives "2.5 MB".
            if (value > threshold)
            {
                amount = (double)value / threshold;
                postfix = "MB";
            }
            else
            {
                threshold = 1000;
                if (value > threshold)
                {
                    amount = (double)value / threshold;
                    postfix = "KB";
                }
            }

            return $"{Math.Round(amount, 2)} {postfix}";
        }
    }
}
