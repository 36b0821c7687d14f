/*
 * Pinch and pan both drive the Content's Scale and its TranslationX and TranslationY, with the
 * anchor at the top-left. xOffset and yOffset keep the translation saved when the last gesture
 * completed, and each running update starts from them. The translation is clamped between -(size ×
 * (scale − 1)) and 0, so the scaled content never moves right of or below its top-left start.
 * currentScale carries across pinches and stays within 1 to 4.
 */
using System;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    /// <summary>
    /// Lets the user zoom its content with a pinch (1x to 4x) and move the zoomed content with a
    /// pan, kept inside the container's bounds.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        /// <summary>
        /// Kept between pinches so that the next pinch continues from this scale.
        /// </summary>
        private double currentScale = 1;
        private double startScale = 1;
        private double xOffset;
        private double yOffset;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    // An anchor of 0,0 makes scaling grow right and down from the top-left, which
                    // the clamp ranges below rely on.
                    startScale = Content.Scale;
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    // e.Scale is the change since the last update, so with startScale 2 and
                    // e.Scale 1.1 the scale gains 0.2; the sum is then held within 1 to 4.
                    currentScale = Math.Min(Math.Max(1, currentScale + (e.Scale - 1) * startScale), 4);

                    // The pinch origin stays under the fingers while the content grows.
                    var renderedX = Content.X + xOffset;
                    var deltaX = renderedX / Width;
                    var deltaWidth = Width / (Content.Width * startScale);
                    // Turns ScaleOrigin, a fraction of the container, into a fraction of the
                    // scaled content by removing the current offset and dividing by the scaled
                    // size.
                    var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                    var renderedY = Content.Y + yOffset;
                    var deltaY = renderedY / Height;
                    var deltaHeight = Height / (Content.Height * startScale);
                    var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                    // Moves left by the growth that happens before the pinch point: the origin
                    // fraction × the width × the change in scale.
                    var targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                    var targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                    // At scale 2 with a width of 300, TranslationX may range from -300 to 0.
                    Content.TranslationX = Clamp(targetX, -Content.Width * (currentScale - 1), 0);
                    Content.TranslationY = Clamp(targetY, -Content.Height * (currentScale - 1), 0);
                    Content.Scale = currentScale;
                    break;
                case GestureStatus.Completed:
                    // The offset is saved only on Completed, so each Running update is worked out
                    // from the position at the start of the gesture and is not added up.
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // TotalX and TotalY count from the start of the pan, so they are added to the
                    // saved offset rather than to the current translation.
                    Content.TranslationX = Clamp(xOffset + e.TotalX, -Content.Width * (Content.Scale - 1), 0);
                    Content.TranslationY = Clamp(yOffset + e.TotalY, -Content.Height * (Content.Scale - 1), 0);
                    break;
                case GestureStatus.Completed:
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }

        private static double Clamp(double value, double min, double max) => Math.Min(Math.Max(value, min), max);
    }
}
