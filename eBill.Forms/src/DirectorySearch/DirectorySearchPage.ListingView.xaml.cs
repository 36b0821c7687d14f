/*
 * Builds, in code, the row view for one directory listing. The row is a grid with an icon and
 * name, address and phone lines, and call and map buttons, followed by nested sub-listing rows and
 * a thin divider. Each element binds to the listing set as the row's binding context. The two
 * buttons instead reach their commands through the page's own binding context, so one view model
 * handles taps from every row. Fonts, glyphs, the converter and the colors come from a helper that
 * searches page resources before application resources.
 */
using eBill.Forms.BasePages;
using eBill.Forms.Converters;
using eBill.Models;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.DirectorySearch
{
    [XamlFilePath("DirectorySearch\\DirectorySearchPage.xaml")]
    public partial class DirectorySearchPage : BasePage
    {
        /// <summary>
        /// Returns a fresh view tree on each call, so each row gets its own controls. All bindings
        /// are relative, so the caller's binding context must supply Name, Address, Phone,
        /// ListingType and SubListings.
        /// </summary>
        private View CreateDirectoryListingView()
        {
            // A missing key yields null here rather than an exception, because the lookup helper
            // returns null.
            var iconFontFamily = (string)LookupStaticResource("fa-solid");
            var stringIsNotNullOrEmptyConverter = (IValueConverter)LookupStaticResource("StringIsNotNullOrEmptyConverter");

            var grid = new Grid
            {
                Margin = new Thickness(5),
                RowSpacing = 0
            };
            // There are three auto-height rows for name, address and phone. The star column takes
            // the text, and the auto column is sized to the buttons.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Listing type icon and name
            var nameLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(nameLayout, 0);
            Grid.SetColumn(nameLayout, 0);

            var iconLabel = new Label { FontFamily = iconFontFamily };
            iconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ListingType", converter: new ListingTypeToIconVisibilityConverter()));
            iconLabel.SetBinding(Label.TextProperty, new Binding("ListingType", converter: new ListingTypeToIconConverter()));
            nameLayout.Children.Add(iconLabel);

            var nameLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLayout.Children.Add(nameLabel);
            grid.Children.Add(nameLayout);

            // Call and map buttons
            var actionsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(actionsLayout, 0);
            // Spanning all three rows keeps the buttons beside the whole text block, so they do
            // not stretch only the name row.
            Grid.SetRowSpan(actionsLayout, 3);
            Grid.SetColumn(actionsLayout, 1);

            // The style has no key, so it applies to every Button inside actionsLayout but to
            // nothing outside it.
            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            buttonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            // The value must be a double, because WidthRequest and HeightRequest are double
            // properties and a boxed int would not match.
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 35d });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 35d });
            buttonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            buttonStyle.Setters.Add(new Setter { Property = Button.PaddingProperty, Value = new Thickness(0) });
            actionsLayout.Resources.Add(buttonStyle);

            var phoneButton = new Button
            {
                FontFamily = iconFontFamily,
                Text = (string)LookupStaticResource("fas-Phone")
            };
            // The button's own context is the listing, so the page is named as the source to reach
            // the view model's command. The command parameter is the listing's phone string.
            phoneButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DialNumberCommand", source: this));
            phoneButton.SetBinding(Button.CommandParameterProperty, new Binding("Phone"));
            // Visibility follows Phone through the shared converter resource, the same one used
            // for the address button and phone label.
            phoneButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Phone", converter: stringIsNotNullOrEmptyConverter));
            actionsLayout.Children.Add(phoneButton);

            var addressButton = new Button
            {
                FontFamily = iconFontFamily,
                Text = (string)LookupStaticResource("fas-MapMarkerAlt")
            };
            addressButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OpenAddressCommand", source: this));
            addressButton.SetBinding(Button.CommandParameterProperty, new Binding("Address"));
            addressButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address", converter: stringIsNotNullOrEmptyConverter));
            actionsLayout.Children.Add(addressButton);
            grid.Children.Add(actionsLayout);

            // Address and phone
            var addressLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
            Grid.SetRow(addressLabel, 1);
            Grid.SetColumn(addressLabel, 0);
            addressLabel.SetBinding(Label.TextProperty, new Binding("Address"));
            grid.Children.Add(addressLabel);

            var phoneLabel = new Label();
            Grid.SetRow(phoneLabel, 2);
            Grid.SetColumn(phoneLabel, 0);
            phoneLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Phone", converter: stringIsNotNullOrEmptyConverter));
            phoneLabel.SetBinding(Label.TextProperty, new Binding("Phone"));
            grid.Children.Add(phoneLabel);

            var root = new StackLayout();
            root.Children.Add(grid);

            // Sub listings
            var subListingsLayout = new StackLayout();
            // BindableLayout creates one child per SubListings item, each built by
            // CreateSubListingView.
            subListingsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("SubListings"));
            BindableLayout.SetItemTemplate(subListingsLayout, new DataTemplate(CreateSubListingView));
            root.Children.Add(subListingsLayout);

            // Divider
            var divider = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0),
                HeightRequest = 1
            };
            // The background switches between the two colors when the app theme changes. Both keys
            // must resolve, because unboxing a null lookup result to Color throws.
            divider.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)LookupStaticResource("TextColor"),
                (Color)LookupStaticResource("DarkTextColor"));
            root.Children.Add(divider);

            return root;
        }

        /// <summary>
        /// Page resources are checked first, so a page-level key overrides an application-level key
        /// of the same name.
        /// </summary>
        private object LookupStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Application.Current is checked before use, and the lookup returns null when neither
            // dictionary holds the key.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
