/*
 * Formats a phone string through FormattingAndValidation.FormatPhone; AllowNulls lets null reach
 * Convert, where it is returned unchanged.
 */
using eBill.ViewModels.Utilities;
using IS.Widgets.Converters;
using System;

namespace eBill.Forms.Converters
{
    public class PhoneNumberConverter : ConverterBase<string, string>
    {
        protected override bool AllowNulls => true;

        protected override string Convert(string value)
        {
            if (value == null)
                return null;
            return FormattingAndValidation.FormatPhone(value);
        }
    }
}
