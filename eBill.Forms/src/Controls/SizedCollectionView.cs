/*
 * Collection view that sets its height so every item fits as a row of equal height, using the
 * tallest item's height but at least 44, and measures again whenever a child is added.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public class SizedCollectionView : CollectionView
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var r = base.OnMeasure(widthConstraint, heightConstraint);
            double maxHeight = 44;
            foreach (var view in LogicalChildren)
            {
                var inr = ((View)view).Measure(double.PositiveInfinity, heightConstraint);
                if (inr.Request.Height > maxHeight)
                {
                    maxHeight = inr.Request.Height;
                }
            }

            // Three children of 30, 60 and 40 give 60 × 3 = 180, and the base width is kept.
            r.Request = new Size(r.Request.Width, maxHeight * LogicalChildren.Count);
            return r;
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            InvalidateMeasure();
        }
    }
}
