/*
 * Parses a hexadecimal code point string and returns the character it names, so "41" gives "A";
 * invalid hex throws.
 */
using System.Globalization;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class UnicodeStringToEscapedConverter : ConverterBase<string, string>
    {
        protected override string Convert(string value)
        {
            return char.ConvertFromUtf32(int.Parse(value, NumberStyles.HexNumber));
        }
    }
}
