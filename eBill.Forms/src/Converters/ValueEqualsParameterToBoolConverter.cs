/*
 * Compares the bound value with the parameter using Equals, inverting the result when ShouldNegate
 * is set.
 */
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class ValueEqualsParameterToBoolConverter : ConverterBase<object, object, bool>
    {
        public bool ShouldNegate { get; set; }


        protected override bool Convert(object value, object parameter)
        {
            // The null cases ignore ShouldNegate: two nulls give true and a single null gives
            // false, even when the result is negated.
            if (value == null && parameter == null)
                return true;
            if (value == null || parameter == null)
                return false;
            if (!ShouldNegate)
                return value.Equals(parameter);

            return !value.Equals(parameter);
        }
    }
}
