/*
 * Converts an indent level into left-only padding of ten units per level, so level 3 gives a
 * 30-unit left inset.
 */
using System;
using IS.Widgets.Converters;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class IndentLevelToPaddingConverter : ConverterBase<int, Thickness>
    {
        protected override Thickness Convert(int value)
        {
            return new Thickness(value * 10, 0, 0, 0);
        }
    }
}
