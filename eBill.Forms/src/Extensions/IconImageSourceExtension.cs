namespace eBill.Forms.Extensions
{
    using System;
    using eBill.Forms.Utilities;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;

    /// <summary>
    /// XAML markup extension that builds a FontImageSource whose colour follows the light or dark
    /// app theme.
    /// </summary>
    [ContentProperty(nameof(Icon))]
    public class IconImageSourceExtension : IMarkupExtension<FontImageSource>
    {
        /// <summary>
        /// Gets or sets the color (client site/theme dependant)
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the colour for Dark theme (client site/theme dependant)
        /// </summary>
        public Color DarkColor { get; set; }

        /// <summary>
        /// Gets or sets the icon size (client site/theme dependant)
        /// </summary>
        public double IconSize { get; set; }

        /// <summary>
        /// Gets or sets the icon
        /// </summary>
        public Icon Icon { get; set; }

        public FontImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            var result = new FontImageSource()
            {
                Glyph = this.Icon.Glyph,
                FontFamily = this.Icon.Font
            };

            // A size of 0, including one never set, means 24.
            result.Size = this.IconSize == 0 ? 24 : this.IconSize;

            // With no DarkColor set, dark theme uses the light colour. This writes back to the
            // extension, so a later call keeps that copied value.
            if (this.DarkColor.IsDefault)
            {
                this.DarkColor = this.Color;
            }

            // If neither colour is set, the icon is black in light theme and white in dark theme.
            result.SetAppThemeColor(FontImageSource.ColorProperty, this.Color.IsDefault ? Color.Black : this.Color, this.DarkColor.IsDefault ? Color.White : this.DarkColor);

            return result;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return this.ProvideValue(serviceProvider);
        }
    }
}
