/*
 * Builds a 40-unit FontImageSource icon for a payment type, with its color following the app
 * theme. Checking and savings accounts use glyphs from the fa-solid font family, and the four card
 * brands use fa-brands-regular. Any other value falls back to a fa-solid glyph. Each call creates
 * a new source, so bindings never share one.
 */
using System;
using eBill.ViewModels.Payments;
using IS.Widgets.Converters;
using Xamarin.Forms;

namespace eBill.Forms.Converters
{
    public class PaymentTypeToImage : ConverterBase<PaymentType, FontImageSource>
    {
        protected override FontImageSource Convert(PaymentType value)
        {
            var fontImageSource = new FontImageSource
            {
                Size = 40
            };

            // Black under the light theme and white under the dark theme.
            fontImageSource.SetAppThemeColor(
                FontImageSource.ColorProperty,
                Color.Black,
                Color.White);

            // Glyph and font family are set together in each case, because a glyph code only
            // resolves to the intended icon in the font it comes from.
            switch (value)
            {
                case PaymentType.Checking:
                    fontImageSource.Glyph = "\uF53D";
                    fontImageSource.FontFamily = "fa-solid";
                    break;
                case PaymentType.Savings:
                    fontImageSource.Glyph = "\uF66F";
                    fontImageSource.FontFamily = "fa-solid";
                    break;
                case PaymentType.AmericanExpress:
                    fontImageSource.Glyph = "\uF1F3";
                    fontImageSource.FontFamily = "fa-brands-regular";
                    break;
                case PaymentType.Discover:
                    fontImageSource.Glyph = "\uF1F2";
                    fontImageSource.FontFamily = "fa-brands-regular";
                    break;
                case PaymentType.MasterCard:
                    fontImageSource.Glyph = "\uF1F1";
                    fontImageSource.FontFamily = "fa-brands-regular";
                    break;
                case PaymentType.Visa:
                    fontImageSource.Glyph = "\uF1F0";
                    fontImageSource.FontFamily = "fa-brands-regular";
                    break;
                // Any payment type not listed above gets this fallback glyph rather than an empty
                // icon.
                default:
                    fontImageSource.Glyph = "\uF128";
                    fontImageSource.FontFamily = "fa-solid";
                    break;
            }

            return fontImageSource;
        }
    }
}
