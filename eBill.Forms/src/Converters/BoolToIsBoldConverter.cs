/*
 * Maps a bound bool to bold font attributes when true and to no font attributes when false.
 */
using IS.Widgets.Converters;
using System;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class BoolToIsBoldConverter : ConverterBase<bool, FontAttributes>
    {
        protected override FontAttributes Convert(bool value)
        {
            return value ? FontAttributes.Bold : FontAttributes.None;
        }
    }
}
