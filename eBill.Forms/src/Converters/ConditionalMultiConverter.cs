/*
 * Acts as a ternary: a true first value returns the second, a false one returns the third, and a
 * wrong count or null condition gives null.
 */
using System;

namespace eBill.Forms.Converters
{
    public class ConditionalMultiConverter : MultiConverterBase<object>
    {
        protected override object? Convert(object?[] values, object? parameter, Type targetType)
        {
            if (values.Length != 3 || values[0] == null)
                return null;
            return (bool) values[0] ? values[1] : values[2];
        }
    }
}
