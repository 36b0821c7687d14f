/*
 * Returns true when at least one bound value is a true bool; non-bools count as false, empty input
 * gives false, and Negate flips it.
 */
using System;
using System.Linq;

namespace eBill.Forms.Converters
{
    public class AnyTrueMultiConverter : MultiConverterBase<bool>
    {
        public bool Negate { get; set; } = false;

        protected override bool Convert(object[] values, object? parameter, Type targetType)
        {
            return values.Select(v => v is bool b && b).Any(b => b) ^ Negate;
        }
    }
}
