/*
 * Content view that clamps the space offered to its content to optional maxima, then raises the
 * measured size to optional minima. Each bound defaults to -1 and applies only when above zero, so
 * a bound left unset leaves the base measurement unchanged.
 */
using System;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public class SizedContentView : ContentView
    {
        public static readonly BindableProperty TrueMinHeightProperty =
            BindableProperty.Create(nameof(TrueMinHeight), typeof(double), typeof(SizedContentView), -1.0);

        public double TrueMinHeight
        {
            get { return (double)GetValue(TrueMinHeightProperty); }
            set { SetValue(TrueMinHeightProperty, value); }
        }

        public static readonly BindableProperty TrueMinWidthProperty =
            BindableProperty.Create(nameof(TrueMinWidth), typeof(double), typeof(SizedContentView), -1.0);

        public double TrueMinWidth
        {
            get { return (double)GetValue(TrueMinWidthProperty); }
            set { SetValue(TrueMinWidthProperty, value); }
        }

        public static readonly BindableProperty MaxHeightProperty =
            BindableProperty.Create(nameof(MaxHeight), typeof(double), typeof(SizedContentView), -1.0);

        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        public static readonly BindableProperty MaxWidthProperty =
            BindableProperty.Create(nameof(MaxWidth), typeof(double), typeof(SizedContentView), -1.0);

        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Maxima only narrow the constraints passed to the base measure, so a MaxHeight of 100
            // under a 300 constraint measures the content within 100.
            if (MaxHeight > 0)
                heightConstraint = Math.Min(MaxHeight, heightConstraint);
            if (MaxWidth > 0)
                widthConstraint = Math.Min(MaxWidth, widthConstraint);

            var request = base.OnMeasure(widthConstraint, heightConstraint);

            var r = request.Request;
            // Minima apply after measuring, so content measured at 30 high with TrueMinHeight 50
            // reports 50.
            if (TrueMinHeight > 0 && r.Height < TrueMinHeight)
                r.Height = TrueMinHeight;

            if (TrueMinWidth > 0 && r.Width < TrueMinWidth)
                r.Width = TrueMinWidth;

            // The adjusted size is used as both the requested and the minimum size.
            return new SizeRequest(r, r);
        }
    }
}
