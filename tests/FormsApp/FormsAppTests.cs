using System.Linq;
using System.Windows.Input;
using eBill.Forms;
using eBill.Forms.Controls;
using eBill.Forms.Converters;
using eBill.Models;
using eBill.Tests.Support;
using IS.Licensing;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.FormsApp
{
    [Collection("Xamarin.Forms")]
    public class FormsAppTests
    {
        public FormsAppTests() => FormsPlatform.Init();

        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, null);

        [Fact]
        public void Directory_listings_get_the_icon_of_their_listing_type()
        {
            var types = new[] { ListingTypes.Residential, ListingTypes.Business, ListingTypes.Government, ListingTypes.Unspecified };
            Assert.Equal(new object[] { "\uE065", "\uF0B1", "\uF64F", "" }, types.Select(t => Convert(new ListingTypeToIconConverter(), t)));
            Assert.Equal(new object[] { true, true, true, false }, types.Select(t => Convert(new ListingTypeToIconVisibilityConverter(), t)));
        }

        [Fact]
        public void The_licences_page_finds_every_library_and_its_licence_text()
        {
            Licensing.Init(typeof(App).Assembly);
            var libraries = LibraryWrapper.LoadFromAssembly();

            var groups = LicenseGroup.FromLibraries(libraries);

            Assert.Equal(new[] { "Apache-2.0", "MIT" }, groups.Select(g => g.LicenseType));
            Assert.All(libraries, library => Assert.True(library.IsComplete, library.Name));
            Assert.All(libraries, library => Assert.Contains("Permission", library.GetLicenseFile(), System.StringComparison.OrdinalIgnoreCase));
        }

        // Bindings carry a change made off the UI thread over to it later; the views live on the UI thread.
        [Fact]
        public void Menu_rows_and_labeled_check_boxes_answer_a_tap() => FormsPlatform.OnUi(() =>
        {
            var tapped = default(object);
            var row = new IconWrapper { Command = new Command(p => tapped = p), CommandParameter = "Outage Map" };
            Tap(row);
            Assert.Equal("Outage Map", tapped);

            // The router pages bind IsChecked two-way; tapping the caption toggles it.
            var source = new Switch();
            var box = new LabeledCheckbox { Label = "DHCP Server Enabled" };
            box.SetBinding(LabeledCheckbox.IsCheckedProperty, new Binding(nameof(Switch.IsToggled), source: source));
            Tap(((StackLayout)box.Content).Children.OfType<Label>().Single());
            Assert.True(source.IsToggled);
            Tap(((StackLayout)box.Content).Children.OfType<Label>().Single());
            Assert.False(source.IsToggled);
        });

        static void Tap(View view)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            ((ICommand)tap.Command).Execute(tap.CommandParameter);
        }
    }
}
