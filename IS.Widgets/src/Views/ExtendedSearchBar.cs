/*
 * A SearchBar subtype that adds no members of its own.
 */
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    public class ExtendedSearchBar : SearchBar
    {
    }
}
