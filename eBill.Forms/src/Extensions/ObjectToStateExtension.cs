/*
 * Converter that looks up the bound value in the dictionary passed as its parameter, such as the
 * one StateMappingExtension builds. It returns the mapped LayoutState, or LayoutState.None when
 * the key is missing.
 */
namespace eBill.Forms.Extensions
{
    using System.Collections.Generic;
    using global::Xamarin.CommunityToolkit.UI.Views;
    using IS.Widgets.Converters;

    public class ObjectToStateExtension : ConverterBase<object, Dictionary<object, LayoutState>, LayoutState>
    {
        protected override LayoutState Convert(object value, Dictionary<object, LayoutState> parameter)
        {
            if (!parameter.TryGetValue(value, out var results))
            {
                return LayoutState.None;
            }

            return results;
        }
    }
}
