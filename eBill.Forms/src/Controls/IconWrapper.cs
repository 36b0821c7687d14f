/*
 * Builds a tappable row from two parts. A TapGestureRecognizer on the whole view passes each tap
 * to Command, and a control template sets a fixed-width icon label next to the content. The
 * recognizer binds to this view's own Command and CommandParameter. The label binds through
 * TemplateBinding to Icon and IconFont, so changing any of these properties updates the row
 * without rebuilding it.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    /// <summary>
    /// A menu row: an icon glyph in its font beside the content; a tap anywhere on the row runs
    /// Command with CommandParameter.
    /// </summary>
    public class IconWrapper : ContentView
    {
        /// <summary>
        /// Neither Command nor CommandParameter has a default value, so both start out null.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(IconWrapper));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(IconWrapper));

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconWrapper));

        /// <summary>
        /// A font family name for the icon label's FontFamily; a glyph in Icon only renders as
        /// intended with its matching font.
        /// </summary>
        public static readonly BindableProperty IconFontProperty =
            BindableProperty.Create(nameof(IconFont), typeof(string), typeof(IconWrapper));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string IconFont
        {
            get => (string)GetValue(IconFontProperty);
            set => SetValue(IconFontProperty, value);
        }

        public IconWrapper()
        {
            var tap = new TapGestureRecognizer();
            // source: this makes the recognizer read this view's own properties rather than its
            // BindingContext, so a Command bound on the IconWrapper reaches the recognizer.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            // Attached to the IconWrapper itself, so the tap area covers the icon as well as the
            // content.
            GestureRecognizers.Add(tap);

            ControlTemplate = new ControlTemplate(() =>
            {
                // A fixed width of 30 gives every icon the same column, so the content starts at
                // the same place whatever the glyph.
                var icon = new Label { WidthRequest = 30, VerticalTextAlignment = TextAlignment.Center };
                // TemplateBinding resolves against the templated IconWrapper, so the label follows
                // Icon and IconFont after the template is built.
                icon.SetBinding(Label.TextProperty, new TemplateBinding(nameof(Icon)));
                icon.SetBinding(Label.FontFamilyProperty, new TemplateBinding(nameof(IconFont)));
                // The ContentPresenter shows the IconWrapper's Content, centred vertically against
                // the icon.
                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { icon, new ContentPresenter { VerticalOptions = LayoutOptions.Center } }
                };
            });
        }
    }
}
