/*
 * Reports whether the value's text contains the parameter's text, compared with ExpectedResult. A
 * null value gives !ExpectedResult, and any exception, such as one from a null parameter, gives
 * false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace eBill.Forms.DirectorySearch
{
    public class StringHasUniqueIdentiferStringConverter : IValueConverter
    {
        public bool ExpectedResult { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return !ExpectedResult;
                }

                return value.ToString()?.Contains(parameter.ToString()) == ExpectedResult;
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use is supported, so binding back throws.
            throw new InvalidOperationException();
        }
    }
}
