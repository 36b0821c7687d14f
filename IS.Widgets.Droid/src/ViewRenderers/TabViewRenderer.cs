/*
 * Renders a TabView as a Material TabLayout, giving one tab to each item whose title template
 * yields non-blank text. Selection is kept in step both ways: NativeTabSelected writes
 * SelectedItem, and a SelectedIndex change runs FormsTabSelected to select the matching tab. Both
 * directions map between item indexes and tab positions by skipping untitled items. Property
 * changes re-apply colors, indicator, mode or font, or rebuild the tabs, and collection changes
 * rebuild the tabs. Dispose removes the event subscriptions that OnElementChanged makes.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IS.Widgets.Droid.ViewRenderers
{
    public class TabViewRenderer : ViewRenderer<Views.TabView, TabLayout>
    {
        public TabViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Unhooks the old element and hooks the new one. The TabLayout is created only once: it is
        /// inflated from the activity's tab layout resource when one is set, and otherwise built
        /// with centered gravity. Every visual property is then applied and the tabs are built.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Views.TabView> e)
        {
            base.OnElementChanged(e);
        
            var oldElement = e.OldElement;
            if (oldElement != null)
            {
                oldElement.ItemsCollectionChanged -= ItemsSourceCollectionChanged;
            }

            var newElement = e.NewElement;
            if (newElement != null)
            {
                // Removing before adding leaves a single subscription if this runs again for the
                // same element.
                Element.ItemsCollectionChanged -= ItemsSourceCollectionChanged;
                Element.ItemsCollectionChanged += ItemsSourceCollectionChanged;

                if (Control == null)
                {
                    var tabLayout = FormsAppCompatActivity.TabLayoutResource > 0 ?
                        (TabLayout)LayoutInflater.FromContext(Context).Inflate(FormsAppCompatActivity.TabLayoutResource, null) :
                        new TabLayout(Context) { TabGravity = TabLayout.GravityCenter };

                    // remove first in case it was already there
                    tabLayout.TabSelected -= NativeTabSelected;
                    tabLayout.TabSelected += NativeTabSelected;

                    SetNativeControl(tabLayout);
                }

                // Text colors must be set before UpdateTabs, because UpdateFont inside it copies
                // Control.TabTextColors into the custom views.
                UpdateTextColors();
                UpdateIndicatorColor();
                UpdateIsScrollable();
                UpdateTabs();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
            if (e.PropertyName == Views.TabView.SelectedIndexProperty.PropertyName)
            {
                FormsTabSelected();
            }
            else if (e.PropertyName == Views.TabView.DefaultTextColorProperty.PropertyName || e.PropertyName == Views.TabView.SelectedTextColorProperty.PropertyName)
            {
                UpdateTextColors();
                // Custom-font tabs hold their own text views, so they are rebuilt to pick up the
                // new color list.
                UpdateFont();
            }
            else if (e.PropertyName == Views.TabView.SelectedIndicatorColorProperty.PropertyName)
            {
                UpdateIndicatorColor();
            }
            else if (e.PropertyName == Views.TabView.IsScrollableProperty.PropertyName)
            {
                UpdateIsScrollable();
            }
            else if (e.PropertyName == nameof(Element.Font))
            {
                UpdateFont();
                // Font and tab content change the height that GetDesiredSize reports, so the
                // element is asked to re-measure.
                Element.Invalidate();
            }
            else if (e.PropertyName == Views.TabView.TitleTemplateProperty.PropertyName)
            {
                UpdateTabs();
                Element.Invalidate();
            }
        }

        /// <summary>
        /// Returns an empty request when the layout is Gone. With an unconstrained height and
        /// custom-font tabs, the height grows to the first tab's custom view. For example, a base
        /// height of 48 and a measured view of 56 request 56.
        /// </summary>
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            var result = base.GetDesiredSize(widthConstraint, heightConstraint);

            if (Control.Visibility == ViewStates.Gone)
            {
                return new SizeRequest();
            }

            if (heightConstraint <= 0 && Control.TabCount > 0)
            {
                var tabAt = Control.GetTabAt(0);

                if (tabAt.CustomView != null)
                {
                    tabAt.CustomView.Measure(widthConstraint, heightConstraint);
                    heightConstraint = Math.Max((int) result.Request.Height, tabAt.CustomView.MeasuredHeight);

                    result = new SizeRequest(new Size(result.Request.Width, heightConstraint), result.Minimum);
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds every tab from ItemsSource. Items with a null or whitespace title get no tab,
        /// so tab positions can differ from item indexes. The font is reapplied because the new
        /// tabs have no custom views yet.
        /// </summary>
        void UpdateTabs()
        {
            Control.RemoveAllTabs();

            foreach (var item in Element.ItemsSource)
            {
                var title = Element.TitleTemplate(item);
                if (!String.IsNullOrWhiteSpace(title))
                {
                    var tab = Control.NewTab().SetText(title);
                    // The == on object compares references, so only the very instance held in
                    // SelectedItem is added as selected.
                    Control.AddTab(tab, item == (object)Element.SelectedItem);
                }
            }

            UpdateFont();
        }

        void UpdateTextColors()
        {
            // An unset default color falls back to white at 70% alpha, and an unset selected color
            // falls back to plain white.
            var defaultColor = (Element.DefaultTextColor.IsDefault ? Color.White.MultiplyAlpha(.70) : Element.DefaultTextColor).ToAndroid().ToArgb();
            var selectedColor = (Element.SelectedTextColor.IsDefault ? Color.White : Element.SelectedTextColor).ToAndroid().ToArgb();

            Control.SetTabTextColors(defaultColor, selectedColor);
        }

        void UpdateIndicatorColor()
        {
            // An unset indicator color falls back to Color.Accent.
            var color = Element.SelectedIndicatorColor.IsDefault ? Color.Accent.ToAndroid().ToArgb() : Element.SelectedIndicatorColor.ToAndroid().ToArgb();
            Control.SetSelectedTabIndicatorColor(color);
        }

        void UpdateIsScrollable()
        {
            Control.TabMode = Element.IsScrollable ? TabLayout.ModeScrollable : TabLayout.ModeFixed;
        }

        /// <summary>
        /// Clears each tab's custom view. With a non-default font, it then adds an all-caps,
        /// centered AppCompatTextView carrying the tab's text, selected state, typeface, scaled
        /// size and color state list. With the default font, TabLayout's own text view stays in
        /// use.
        /// </summary>
        void UpdateFont()
        {
            var font = Element.Font;
            var typeface = font.ToTypeface();
            var textSize = font.ToScaledPixel();

            for (var i = 0; i < Control.TabCount; i++)
            {
                var tab = Control.GetTabAt(i);
                tab.SetCustomView(null);

                if (!font.IsDefault)
                {
                    var customView = new AppCompatTextView(Context)
                    {
                        Text = tab.Text,
                        Selected = tab.IsSelected,
                        Typeface = typeface,
                        TextSize = textSize,
                        Gravity = GravityFlags.Center
                    };
                    customView.SetTextColor(Control.TabTextColors);
                    customView.SetAllCaps(true);

                    tab.SetCustomView(customView);
                }
            }
        }

        void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTabs();
            Element.Invalidate();
        }

        void NativeTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // Maps the tab position onto the items that got a tab, that is those with a title.
            var enumerable = Element.ItemsSource.Cast<object>().Where(i => !String.IsNullOrWhiteSpace(Element.TitleTemplate(i)));
            var tabItem = enumerable.ElementAt(Control.SelectedTabPosition);
            // Skipped when the item already matches, so a selection coming from FormsTabSelected
            // does not loop back.
            if (tabItem != Element.SelectedItem)
            {
                Element.SelectedItem = tabItem;
            }
        }

        /// <summary>
        /// Selects the tab for SelectedIndex only when the index is in range, tabs exist and that
        /// item has a title. The position counts the titled items before it. For example, items A,
        /// blank, C with index 2 give position 1.
        /// </summary>
        void FormsTabSelected()
        {
            var selectedIndex = Element.SelectedIndex;
            var items = Element.ItemsSource.Cast<object>().ToList();

            if (selectedIndex != -1 && selectedIndex < items.Count && Control.TabCount > 0 && !String.IsNullOrWhiteSpace(Element.TitleTemplate(items[selectedIndex])))
            {
                var position = items.Take(selectedIndex).Count(i => !String.IsNullOrWhiteSpace(Element.TitleTemplate(i)));
                // Selecting the tab raises NativeTabSelected, whose equality check stops the
                // selection from cycling.
                Control.GetTabAt(position)?.Select();
            }
        }

        /// <summary>
        /// Both handlers are detached before base disposal, so neither the element nor the
        /// TabLayout keeps calling into this renderer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Element != null)
            {
                Element.ItemsCollectionChanged -= ItemsSourceCollectionChanged;
            }

            if (Control != null)
            {
                Control.TabSelected -= NativeTabSelected;
            }

            base.Dispose(disposing);
        }
    }
}
