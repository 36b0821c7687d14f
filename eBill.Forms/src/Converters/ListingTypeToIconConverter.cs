/*
 * Maps Property, Business and NonResidential listing types to icon-font glyph codes, and any other
 * value to an empty string, which shows no icon.
 */
using System;
using eBill.Models;
using IS.Widgets.Converters;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class ListingTypeToIconConverter : ConverterBase<ListingTypes, string>
    {
        protected override string Convert(ListingTypes value)
        {
            return value switch
            {
                ListingTypes.Property => "\uE065",
                ListingTypes.Business => "\uF0B1",
                ListingTypes.NonResidential => "\uF64F",
                _ => string.Empty
            };
        }
    }
}
