/*
 * A settings row that shows a bold title above a plain description, indented 10 units on the left.
 * Each label binds to this row's own Title or Description, takes its text from it, and hides
 * itself when that text is null or empty.
 */
using IS.Widgets.Converters;
using Xamarin.Forms;

namespace IS.Widgets.Views.Settings
{
    /// <summary>
    /// A settings list row: a title over a description, each shown only when it has text.
    /// </summary>
    public class SettingsRow : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SettingsRow), null);

        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(SettingsRow), null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public SettingsRow()
        {
            var title = new Label { FontAttributes = FontAttributes.Bold };
            var description = new Label();
            foreach (var (label, path) in new[] { (title, nameof(Title)), (description, nameof(Description)) })
            {
                // Because the source is this row, the row's BindingContext does not affect these
                // bindings.
                label.SetBinding(Label.TextProperty, new Binding(path, source: this));
                // With EmptyValue false, the converter gives false for null or empty text and true
                // otherwise, so a blank part takes no space in the stack.
                label.SetBinding(IsVisibleProperty, new Binding(path, source: this, converter: new StringToBooleanConverter { EmptyValue = false }));
            }
            Content = new StackLayout { Spacing = 5, Margin = new Thickness(10, 0, 0, 0), Children = { title, description } };
        }
    }
}
