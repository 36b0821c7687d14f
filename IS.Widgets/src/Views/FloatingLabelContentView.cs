/*
 * A content view that uses a control template to stack a 12-point caption label above its content.
 * The caption's text follows HeaderText.
 */
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// Shows HeaderText as a small caption above its content.
    /// </summary>
    public class FloatingLabelContentView : ContentView
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(FloatingLabelContentView), null);

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public FloatingLabelContentView()
        {
            ControlTemplate = new ControlTemplate(() =>
            {
                var header = new Label { FontSize = 12 };
                // Binding to the templated parent makes the label read HeaderText from this view
                // rather than from the content's BindingContext.
                header.SetBinding(Label.TextProperty, new Binding(nameof(HeaderText), source: RelativeBindingSource.TemplatedParent));
                // The ContentPresenter places the view's Content directly below the header, with
                // no gap between them.
                return new StackLayout { Spacing = 0, Children = { header, new ContentPresenter() } };
            });
        }
    }
}
