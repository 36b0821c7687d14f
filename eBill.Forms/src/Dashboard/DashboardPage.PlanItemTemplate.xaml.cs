/*
 * Builds, in code, the item template for the dashboard's plan list, laid out as a vertical stack
 * of three labels bound to each item's Service, Description, Price, SelectedForAutoRenew,
 * RenewDate and EndDate. Theme colors come from ResourceColor, which reads the application's
 * resources.
 */
using eBill.Forms.BasePages;
using eBill.Forms.Converters;
using Xamarin.Forms;

namespace eBill.Forms.Dashboard
{
    public partial class DashboardPage : BasePage
    {
        /// <summary>
        /// Each call builds a new set of views, so the template can be called once per item.
        /// </summary>
        private object LoadDataTemplate()
        {
            var grid = new StackLayout();

            var itemNameView = new Label();
            // A dynamic resource updates the font size if the resource is replaced while the page
            // is live.
            itemNameView.SetDynamicResource(Label.FontSizeProperty, "MediumFontSize");
            itemNameView.SetBinding(Label.TextProperty, "Service");
            grid.Children.Add(itemNameView);

            var descriptionSpan = new Span();
            descriptionSpan.SetBinding(Span.TextProperty, "Description");
            // The colors are read once, when the template is built, and SetAppThemeColor chooses
            // between them by the light or dark app theme.
            descriptionSpan.SetAppThemeColor(Span.TextColorProperty, ResourceColor("WeakTextColor"), ResourceColor("DarkWeakTextColor"));

            var forSpan = new Span
            {
                Text = " for "
            };
            forSpan.SetAppThemeColor(Span.TextColorProperty, ResourceColor("WeakTextColor"), ResourceColor("DarkWeakTextColor"));

            var priceSpan = new Span
            {
                FontAttributes = FontAttributes.Bold
            };
            priceSpan.SetDynamicResource(Span.FontSizeProperty, "MediumSmallFontSize");
            // "{0:C}" formats with the current culture's currency, so under en-US a Price of 9.5
            // shows as "$9.50".
            priceSpan.SetBinding(Span.TextProperty, "Price", stringFormat: "{0:C}");
            priceSpan.SetAppThemeColor(Span.TextColorProperty, ResourceColor("TextColor"), ResourceColor("DarkTextColor"));

            var perMonthSpan = new Span
            {
                FontAttributes = FontAttributes.Bold,
                Text = "/mo"
            };
            perMonthSpan.SetDynamicResource(Span.FontSizeProperty, "MediumSmallFontSize");
            perMonthSpan.SetAppThemeColor(Span.TextColorProperty, ResourceColor("TextColor"), ResourceColor("DarkTextColor"));

            // The spans join on one line, for example "Basic plan for $9.50/mo".
            var descriptionView = new Label
            {
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        descriptionSpan,
                        forSpan,
                        priceSpan,
                        perMonthSpan
                    }
                }
            };
            descriptionView.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
            grid.Children.Add(descriptionView);

            var renewView = new Label();
            renewView.SetDynamicResource(Label.FontSizeProperty, "SmallFontSize");
            // The converter receives the auto-renew flag and the two date bindings in this order,
            // so keep the order when editing the list.
            renewView.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = new ConditionalMultiConverter(),
                Bindings =
                {
                    new Binding { Path = "SelectedForAutoRenew" },
                    new Binding { Path = "RenewDate", StringFormat = "Auto Renews: {0:MM/dd/yyyy}" },
                    new Binding { Path = "EndDate", StringFormat = "Ends: {0:MM/dd/yyyy}" },
                },
            });
            grid.Children.Add(renewView);
            return grid;
        }

        private static Color ResourceColor(string key)
        {
            // The indexer throws if the key is missing, and the cast throws if the value is not a
            // Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
