using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// A strip of tab buttons, one per visible tab with its attached Title, over the tab shown.
    /// The first visible tab is shown until another is tapped, or until the shown tab is hidden.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class TabbedLayout : StackLayout
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.CreateAttached("Title", typeof(string), typeof(TabbedLayout), null);

        public static string GetTitle(BindableObject view) => (string)view.GetValue(TitleProperty);

        public static void SetTitle(BindableObject view, string value) => view.SetValue(TitleProperty, value);

        private readonly StackLayout _strip = new StackLayout { Orientation = StackOrientation.Horizontal };
        private readonly ContentView _shown = new ContentView();

        public IList<View> Tabs { get; }

        public TabbedLayout()
        {
            Children.Add(_strip);
            Children.Add(_shown);
            var tabs = new ObservableCollection<View>();
            tabs.CollectionChanged += OnTabsChanged;
            Tabs = tabs;
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (View tab in e.NewItems ?? new View[0])
            {
                var button = new Button { Text = GetTitle(tab) };
                button.SetBinding(IsVisibleProperty, new Binding(nameof(IsVisible), source: tab));
                button.Clicked += (s, a) => _shown.Content = tab;
                _strip.Children.Add(button);
                // Tabs not shown sit outside the visual tree, so they are given the context here.
                SetInheritedBindingContext(tab, BindingContext);
                tab.PropertyChanged += (s, a) =>
                {
                    if (a.PropertyName == IsVisibleProperty.PropertyName) ShowVisibleTab();
                };
            }
            ShowVisibleTab();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var tab in Tabs)
            {
                SetInheritedBindingContext(tab, BindingContext);
            }
        }

        private void ShowVisibleTab()
        {
            if (_shown.Content == null || !_shown.Content.IsVisible)
            {
                _shown.Content = Tabs.FirstOrDefault(tab => tab.IsVisible);
            }
        }
    }
}
