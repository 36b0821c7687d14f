/*
 * Returns true only when every bound value is a true bool; non-bools count as false, empty input
 * gives true, and Negate flips it.
 */
using System;
using System.Linq;

namespace eBill.Forms.Converters
{
    public class AllTrueMultiConverter : MultiConverterBase<bool>
    {
        public bool Negate { get; set; }

        protected override bool Convert(object[] values, object? parameter, Type targetType)
        {
            return values.Select(v => v is bool b && b).All(b => b) ^ Negate;
        }
    }
}
