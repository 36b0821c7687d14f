/*
 * Renders one or more Xamarin.Forms elements into a single PNG byte array by stacking their native
 * Android views top to bottom. The background is black for the dark theme and white otherwise. The
 * theme comes from the user's choice, then the theme the OS requests, then dark. Any missing
 * renderer or exception makes the result null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Views;
using eBill.Forms.Plugins;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace eBill.Droid.Plugins
{
    public class ViewCapturer : IViewCapturer
    {
        public byte[] Capture(params VisualElement[] elements)
        {
            var backgroundColor = Application.Current.UserAppTheme;
            if (backgroundColor == OSAppTheme.Unspecified)
            {
                backgroundColor = Application.Current.RequestedTheme;
            }

            if (backgroundColor == OSAppTheme.Unspecified)
            {
                backgroundColor = OSAppTheme.Dark;
            }

            try
            {
                var views = new List<View>();
                foreach(var element in elements)
                {
                    var view = Xamarin.Forms.Platform.Android.Platform.GetRenderer(element)?.View;
                    // One element without a native view aborts the whole capture.
                    if (view == null)
                        return null;

                    views.Add(view);
                }

                // Width comes from the first view only and height is the sum, so views 300×100 and
                // 300×50 give a 300×150 bitmap, and wider later views are clipped.
                var bitmap = Bitmap.CreateBitmap(views.First().Width, views.Sum(view => view.Height), Bitmap.Config.Argb8888);
                var canvas = new Canvas(bitmap);
                canvas.DrawColor(backgroundColor == OSAppTheme.Dark ? Color.Black : Color.White);

                // Height offset for each component in drawing
                var hOffset = 0;

                foreach (var view in views)
                {
                    var viewBitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
                    var viewCanvas = new Canvas(viewBitmap);
                    // Each view is rendered into its own bitmap at its own size before being
                    // composited.
                    view.Draw(viewCanvas);

                    // Views sit at x 0 and the running offset, so the second view above starts at
                    // y 100.
                    canvas.DrawBitmap(viewBitmap, 0, hOffset, null);

                    hOffset += view.Height;
                }

                var image = new System.IO.MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, image);

                var result = image.ToArray();

                bitmap.Recycle();
                image.Dispose();

                return result;
            }
            catch (Exception)
            {
                // An empty element list makes First throw, and a zero width or height makes
                // CreateBitmap throw, so both yield null.
                return null;
            }
        }
    }
}
