/*
 * Builds a list cell for one library. A left Star-width column stacks name, "Version {0}" and "©
 * {0}" labels bound to the item. A right Auto-width column holds a button. The button takes its
 * command from the parent's binding context, not from the item, and passes the item itself as the
 * parameter. Tapping the button therefore hands this library to a command defined at page level.
 */
using System;

using Xamarin.Forms;

namespace IS.Licensing
{
    internal class DefaultLibraryViewCell : ViewCell
    {
        public DefaultLibraryViewCell(BindableObject parent)
        {
            var nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var versionLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
            };
            versionLabel.SetBinding(Label.TextProperty, "Version", stringFormat: "Version {0}");

            var copyrightLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
            };
            copyrightLabel.SetBinding(Label.TextProperty, "Copyright", stringFormat: "© {0}");

            var licenseTypeButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "Show License",
            };
            // The binding source is the parent object that was passed in, so the path resolves
            // against the parent's current BindingContext. The cell's own BindingContext is the
            // list item, which has no such command.
            licenseTypeButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ShowLicenseCommand", source: parent));
            // "." binds the whole list item as the command parameter, not one of its properties.
            licenseTypeButton.SetBinding(Button.CommandParameterProperty, ".");
            // Column 1 is the Auto-width column. The StackLayout has no column set, so it stays in
            // column 0 and fills the remaining Star width.
            Grid.SetColumn(licenseTypeButton, 1);
            
            var layout = new Grid
            {
                Padding = 8,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                Children =
                {
                    new StackLayout
                    {
                        Children =
                        {
                            nameLabel,
                            versionLabel,
                            copyrightLabel,
                        }
                    },
                    licenseTypeButton
                },
            };

            View = layout;
        }
    }
}
