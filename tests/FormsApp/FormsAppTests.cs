/*
 * Checks two listing-type value converters and how a hidden toolbar item gets its binding context.
 * Each test runs against the shared Forms platform, serialized with other tests that touch Forms'
 * static state.
 */
using System.Linq;
using eBill.Forms.BasePages;
using eBill.Forms.Converters;
using eBill.Models;
using eBill.Tests.Support;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.FormsApp
{
    [Collection("Xamarin.Forms")]
    public class FormsAppTests
    {
        public FormsAppTests() => FormsPlatform.Init();

        /// <summary>
        /// Target type, parameter and culture are fixed, so only the value decides the result.
        /// </summary>
        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, null);

        [Fact]
        public void Directory_listings_get_the_icon_of_their_listing_type()
        {
            var types = new[] { ListingTypes.Residential, ListingTypes.Business, ListingTypes.Government, ListingTypes.Unspecified };
            Assert.Equal(new object[] { "\uE065", "\uF0B1", "\uF64F", "" }, types.Select(t => Convert(new ListingTypeToIconConverter(), t)));
            // Unspecified gets an empty icon and is hidden; the other three types are visible.
            Assert.Equal(new object[] { true, true, true, false }, types.Select(t => Convert(new ListingTypeToIconVisibilityConverter(), t)));
        }

        [Fact]
        public void A_hidden_toolbar_item_added_under_one_page_context_takes_the_next_one()
        {
            object context = null;
            // OnUi waits for the body, so context is set before the assertion reads it.
            FormsPlatform.OnUi(() =>
            {
                var page = new BasePage { BindingContext = "first" };
                // Hidden, the item is not in the page's ToolbarItems, so only the collection hands it a context.
                var item = new ToolbarItem();
                IS.Widgets.Views.MenuItemCollection.SetIsVisible(item, false);
                page.ToolbarCollection.Add(item);
                // Changing context after Add shows the item follows later changes, not only the
                // one at add time.
                page.BindingContext = "second";
                context = item.BindingContext;
            });
            Assert.Equal("second", context);
        }
    }
}
