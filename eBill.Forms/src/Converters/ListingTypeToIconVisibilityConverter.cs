/*
 * Returns true for exactly the three listing types that ListingTypeToIconConverter gives a glyph,
 * so the icon can be hidden when its text would be empty.
 */
using System;
using eBill.Models;
using IS.Widgets.Converters;

namespace eBill.Forms.Converters
{
    public class ListingTypeToIconVisibilityConverter : ConverterBase<ListingTypes, bool>
    {
        protected override bool Convert(ListingTypes value)
        {
            return value switch
            {
                ListingTypes.Property => true,
                ListingTypes.Business => true,
                ListingTypes.NonResidential => true,
                _ => false
            };
        }
    }
}
