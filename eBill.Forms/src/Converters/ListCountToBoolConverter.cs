/*
 * Reports whether a sequence holds more items than SizeNeedsToBeLargerThan, which defaults to
 * zero; Negate inverts the answer.
 */
using IS.Widgets.Converters;
using System;
using System.Collections;
using System.Linq;

namespace eBill.Forms.Converters
{
    public class ListCountToBoolConverter : ConverterBase<IEnumerable, bool>
    {
        public int SizeNeedsToBeLargerThan { get; set; }

        public bool Negate { get; set; } = false;

        protected override bool Convert(IEnumerable value)
        {
            // An ICollection uses Count directly, and other sequences are enumerated in full. A
            // null value falls to the second branch, where the lifted comparison yields false.
            var flag = value is ICollection coll
                ? coll.Count > SizeNeedsToBeLargerThan
                : value?.Cast<object>().Count() > SizeNeedsToBeLargerThan;

            return Negate ? !flag : flag;
        }
    }
}
