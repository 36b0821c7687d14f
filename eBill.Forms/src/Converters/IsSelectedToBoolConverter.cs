/*
 * Reports whether the bound item is among a CollectionView's selected items, with the view passed
 * as the parameter; any other parameter yields true.
 */
using IS.Widgets.Converters;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class IsSelectedToBoolConverter : ConverterBase<object, object, bool>
    {
        protected override bool Convert(object value, object parameter)
        {
            if (parameter is not CollectionView collectionView) return true;

            return collectionView.SelectedItems.Contains(value);
        }
    }
}
