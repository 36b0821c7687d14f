/*
 * Hosts the native renderer of a Xamarin.Forms ScrollView's content as its only Android child.
 * Setting ChildView replaces the hosted renderer, and layout is delegated to that renderer.
 * Measurement reports the content's Forms bounds plus the scroll view's padding in pixels,
 * ignoring the measure specs.
 */
using Android.Content;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IS.Widgets.Droid.NativeWidgets
{
    public class ScrollViewContainer : ViewGroup
    {
        readonly global::Xamarin.Forms.ScrollView _parent;

        global::Xamarin.Forms.View _childView;

        public ScrollViewContainer(global::Xamarin.Forms.ScrollView parent, Context context)
            : base(context)
        {
            _parent = parent;
        }


        public global::Xamarin.Forms.View ChildView
        {
            get { return _childView; }
            set
            {
                if (_childView == value)
                {
                    return;
                }

                RemoveAllViews();

                _childView = value;

                if (_childView == null)
                {
                    return;
                }

                IVisualElementRenderer renderer;
                if ((renderer = Platform.GetRenderer(_childView)) == null)
                {
                    // A renderer already attached to the Forms view is reused; otherwise one is
                    // created with this context and attached to it.
                    Platform.SetRenderer(_childView, renderer = Platform.CreateRendererWithContext(_childView, Context));
                }

                // An Android view can have only one parent, so the renderer's view is detached
                // before being added here.
                if (renderer.View.Parent != null)
                {
                    renderer.View.RemoveFromParent();
                }

                AddView(renderer.View);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (ChildCount > 0)
                {
                    // The single child is the renderer's view, disposed before the children are
                    // removed.
                    GetChildAt(0).Dispose();
                }
                RemoveAllViews();
                _childView = null;
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            if (_childView == null)
            {
                return;
            }

            Platform.GetRenderer(_childView).UpdateLayout();
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_childView != null)
            {
                // Forms units become pixels; for example, a content right edge of 300 plus right
                // padding 10 at density 2 gives a width of 620.
                SetMeasuredDimension((int)Context.ToPixels(_childView.Bounds.Right + _parent.Padding.Right),
                                     (int)Context.ToPixels(_childView.Bounds.Bottom + _parent.Padding.Bottom));
            }
            else
            {
                SetMeasuredDimension((int)Context.ToPixels(_parent.Padding.Right),
                                     (int)Context.ToPixels(_parent.Padding.Bottom));
            }
        }
    }
}
