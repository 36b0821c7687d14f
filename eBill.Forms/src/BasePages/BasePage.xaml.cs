/*
 * Base content page that keeps toolbar items bound to the page's binding context and can shrink
 * its layout area by the iOS safe-area insets. Each binding-context change drops the previous
 * collection-change subscription, passes the new context to every item in ToolbarCollection, and
 * subscribes again so the items present at later collection changes receive it too. When the
 * context is a BaseReduxVM, the subscription is also added to its Disposables.
 */
using IS.Widgets.Views;
using eBill.ViewModels.Base;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.BasePages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        public MenuItemCollection<ToolbarItem> ToolbarCollection { get; }

        /// <summary>
        /// Defaults to true, so pages inset their layout unless they opt out.
        /// </summary>
        public static readonly BindableProperty ApplySafeAreaPaddingProperty = BindableProperty.Create(nameof(ApplySafeAreaPadding), typeof(bool), typeof(BasePage), true, BindingMode.TwoWay);
        public bool ApplySafeAreaPadding
        {
            get => (bool)GetValue(ApplySafeAreaPaddingProperty);
            set => SetValue(ApplySafeAreaPaddingProperty, value);
        }

        public static readonly BindableProperty PadAlertsProperty = BindableProperty.Create(nameof(PadAlerts), typeof(bool), typeof(BasePage), false, BindingMode.TwoWay);

        public bool PadAlerts
        {
            get => (bool)GetValue(PadAlertsProperty);
            set => SetValue(PadAlertsProperty, value);
        }

        System.IDisposable _toolbarChanged;

        public BasePage()
        {
            ToolbarCollection = new MenuItemCollection<ToolbarItem>(ToolbarItems);
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // Ends the subscription made for the previous context so handlers from earlier
            // contexts don't keep running alongside the new one.
            _toolbarChanged?.Dispose();
            // Items the new context hides leave ToolbarItems here, before the page goes through
            // ToolbarItems to hand each the context.
            foreach (var item in ToolbarCollection)
                SetInheritedBindingContext(item, BindingContext);
            base.OnBindingContextChanged();
            _toolbarChanged = ToolbarCollection.CollectionChangedAsObservable().Subscribe(i =>
            {
                foreach (var item in ToolbarCollection)
                {
                    // Only items without their own context get the page's, so an explicit item
                    // context is kept; an inherited one follows the next context change.
                    SetInheritedBindingContext(item, BindingContext);
                }
            });
            // Only a BaseReduxVM context takes ownership of the subscription; with any other
            // context it lives until the next context change.
            if (BindingContext is BaseReduxVM vm)
                _toolbarChanged.AddTo(vm.Disposables);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (ApplySafeAreaPadding)
            {
                // For example, insets of 44 top and 34 bottom with no sides turn a 375 by 812 area
                // into 375 by 734, starting 44 down.
                Thickness safeAreaInsets = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                width -= safeAreaInsets.HorizontalThickness;
                height -= safeAreaInsets.VerticalThickness;
                x += safeAreaInsets.Left;
                y += safeAreaInsets.Top;
            }
            base.LayoutChildren(x, y, width, height); //applies the layout
        }
    }
}
