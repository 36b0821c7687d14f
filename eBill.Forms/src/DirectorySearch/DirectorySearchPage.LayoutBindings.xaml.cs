/*
 * Supplies the directory search page with a fixed, ordered set of Xamarin.Forms bindings whose
 * paths resolve against whatever binding context their targets receive.
 */
namespace eBill.Forms.DirectorySearch
{
    using eBill.Forms.BasePages;
    using Xamarin.Forms;

    public partial class DirectorySearchPage : BasePage
    {
        /// <summary>
        /// Being static, each call builds fresh Binding instances; entries carry only a path and no
        /// target, so only their position in the array tells them apart.
        /// </summary>
        private static Binding[] CreateLayoutBindings()
        {
            // Repeated paths such as SearchCommand or IsSearching.Value stay as separate entries,
            // and the first entry binds the Toggled object itself while later ones bind its Value.
            return new[]
            {
                new Binding("ShowingSearchFieldsToggle.Toggled"),
                new Binding("SearchCommand"),
                new Binding("LastOrBusinessName.Value"),
                new Binding("IsFirstNameVisible.Value"),
                new Binding("SearchCommand"),
                new Binding("FirstName.Value"),
                new Binding("ShowingSearchFieldsToggle.Toggled.Value"),
                new Binding("Category.Source.Value"),
                new Binding("Category.SelectedItem.Value"),
                new Binding("IsLoadingCities.Value"),
                new Binding("ShowingSearchFieldsToggle.Toggled.Value"),
                new Binding("IsLoadingCities.Value"),
                new Binding("Cities.Source.Value"),
                new Binding("Cities.SelectedItem.Value"),
                new Binding("SearchCommand"),
                new Binding("ShowingSearchFieldsToggle.Toggled.Value"),
                new Binding("ShowingSearchFieldsToggle.Toggled.Value"),
                new Binding("SearchText.Value"),
                new Binding("ShowingSearchFieldsToggle.ToggleCommand"),
                new Binding("IsSearching.Value"),
                new Binding("IsSearching.Value"),
            };
        }
    }
}
