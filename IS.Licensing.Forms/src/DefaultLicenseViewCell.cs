/*
 * Cell that shows only the item's bound LicenseType text, in a padded label that fills the row's
 * width.
 */
using Xamarin.Forms;

namespace IS.Licensing
{
    internal class DefaultLicenseViewCell : ViewCell
    {
        public DefaultLicenseViewCell()
        {
            var licenseType = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = 8
            };
            licenseType.SetBinding(Label.TextProperty, "LicenseType");

            View = licenseType;
        }
    }
}
