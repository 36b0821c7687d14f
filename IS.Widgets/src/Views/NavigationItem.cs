using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// A content view that is one titled step of a multi-step flow.
    /// </summary>
    public class NavigationItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NavigationItem), null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
