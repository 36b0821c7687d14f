using System.Linq;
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
        /// <summary>
        /// xUnit builds a new instance per test, so each test initializes the platform itself.
        /// </summary>
        public FormsAppTests() => FormsPlatform.Init();

        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, null);

        [Fact]
        public void Directory_listings_get_the_icon_of_their_listing_type()
        {
            var types = new[] { ListingTypes.Residential, ListingTypes.Business, ListingTypes.Government, ListingTypes.Unspecified };
            // Unspecified is the one type with no icon: its glyph is empty and the visibility
            // converter gives false.
            Assert.Equal(new object[] { "\uE065", "\uF0B1", "\uF64F", "" }, types.Select(t => Convert(new ListingTypeToIconConverter(), t)));
            Assert.Equal(new object[] { true, true, true, false }, types.Select(t => Convert(new ListingTypeToIconVisibilityConverter(), t)));
        }
    }
}
