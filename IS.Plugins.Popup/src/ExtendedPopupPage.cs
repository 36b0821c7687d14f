/*
 * A popup page that shrinks its content's area to fractions of the page's layout area and centres
 * it there. Changing either fraction through its bindable property forces a new layout, and
 * LayoutChildren applies both fractions to the bounds it is given.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace IS.Plugins.Popup
{
    /// <summary>
    /// A popup whose content is centred and kept within MaxWidthPercent and MaxHeightPercent of
    /// the popup's area (1 = all of it).
    /// </summary>
    public class ExtendedPopupPage : PopupPage
    {
        /// <summary>
        /// The changed handler re-runs layout at once, so a new fraction takes effect without
        /// waiting for another layout pass.
        /// </summary>
        public static readonly BindableProperty MaxHeightPercentProperty =
            BindableProperty.Create(nameof(MaxHeightPercent), typeof(double), typeof(ExtendedPopupPage), 1d,
                propertyChanged: (b, o, n) => ((ExtendedPopupPage)b).ForceLayout());

        public static readonly BindableProperty MaxWidthPercentProperty =
            BindableProperty.Create(nameof(MaxWidthPercent), typeof(double), typeof(ExtendedPopupPage), 1d,
                propertyChanged: (b, o, n) => ((ExtendedPopupPage)b).ForceLayout());

        public double MaxHeightPercent
        {
            get => (double)GetValue(MaxHeightPercentProperty);
            set => SetValue(MaxHeightPercentProperty, value);
        }

        public double MaxWidthPercent
        {
            get => (double)GetValue(MaxWidthPercentProperty);
            set => SetValue(MaxWidthPercentProperty, value);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var maxWidth = width * MaxWidthPercent;
            var maxHeight = height * MaxHeightPercent;
            // Example: width 400 with MaxWidthPercent 0.8 gives maxWidth 320 and an x offset of
            // (400 - 320) / 2 = 40, so the content spans 40 to 360.
            base.LayoutChildren(x + (width - maxWidth) / 2, y + (height - maxHeight) / 2, maxWidth, maxHeight);
        }
    }
}
