/*
 * Styles a tappable bubble with text and an arrow, exposing Text, TextColor, Command and
 * BubbleColor as bindable properties. Colors come from SetColors, which the constructor calls once
 * and OnPropertyChanged calls again whenever either color property changes. A color left at
 * Color.Default is replaced by a light/dark pair from the application resources, so the bubble
 * follows the app theme. An explicit color is applied as is.
 */
using System.Windows.Input;

using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public partial class SelectionBubble : SizedContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SelectionBubble));
        public static readonly BindableProperty TextColorProperty
            = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SelectionBubble));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectionBubble));
        public static readonly BindableProperty BubbleColorProperty
            = BindableProperty.Create(nameof(BubbleColor), typeof(Color), typeof(SelectionBubble));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Color BubbleColor
        {
            get => (Color)GetValue(BubbleColorProperty);
            set => SetValue(BubbleColorProperty, value);
        }

        /// <summary>
        /// SetColors must follow InitializeComponent, because it writes to the Label, Arrow and
        /// Bubble elements that the XAML creates.
        /// </summary>
        public SelectionBubble()
        {
            InitializeComponent();
            SetColors();
        }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only the two color properties cause colors to be reapplied; changes to Text and
            // Command go through the base handling alone.
            if (propertyName == BubbleColorProperty.PropertyName)
            {
                SetColors();
            }
            else if (propertyName == TextColorProperty.PropertyName)
            {
                SetColors();
            }
        }

        private void SetColors()
        {
            // Color.Default counts as "no color chosen", so the text takes the theme pair and
            // changes with the light or dark app theme.
            if (TextColor == Color.Default)
            {
                Application.Current.Resources.TryGetValue("ColoredBackgroundTextColor", out var colorObj);
                Application.Current.Resources.TryGetValue("DarkColoredBackgroundTextColor", out var darkColorObj);

                // Each resource key must exist and hold a Color, because a missing key leaves the
                // object null and this unboxing cast then throws.
                Color color = (Color)colorObj;
                Color darkColor = (Color)darkColorObj;

                Label.SetAppThemeColor(Xamarin.Forms.Label.TextColorProperty, color, darkColor);
                Arrow.SetAppThemeColor(Xamarin.Forms.Label.TextColorProperty, color, darkColor);
            }
            else
            {
                Label.TextColor = TextColor;
                Arrow.TextColor = TextColor;
            }
            if (BubbleColor == Color.Default)
            {
                Application.Current.Resources.TryGetValue("DividerColor", out var colorObj);
                Application.Current.Resources.TryGetValue("DarkDividerColor", out var darkColorObj);

                Color color = (Color)colorObj;
                Color darkColor = (Color)darkColorObj;

                // BackgroundColorProperty is the inherited VisualElement property, set here on the
                // inner Bubble element rather than on this view.
                Bubble.SetAppThemeColor(BackgroundColorProperty, color, darkColor);
            }
            else
            {
                Bubble.BackgroundColor = BubbleColor;
            }
        }
    }
}
