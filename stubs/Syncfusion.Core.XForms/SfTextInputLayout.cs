// Stand-in for Syncfusion's SfTextInputLayout (package Syncfusion.Xamarin.Core): a hint above its
// input view, with an optional leading view, and the error text below it while HasError is set.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ViewPosition
    {
        Inside,
        Outside
    }

    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout));

        public static readonly BindableProperty InputViewProperty =
            BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout),
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());

        public static readonly BindableProperty LeadingViewProperty =
            BindableProperty.Create(nameof(LeadingView), typeof(View), typeof(SfTextInputLayout),
                propertyChanged: (b, o, n) => ((SfTextInputLayout)b).Arrange());

        public static readonly BindableProperty LeadingViewPositionProperty =
            BindableProperty.Create(nameof(LeadingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);

        /// <summary>
        /// EnablePasswordVisibilityToggle, CharMaxLength, ShowCharCount and IsHintAlwaysFloated are
        /// only stored in this stub, so no toggle, counter or floated hint follows from them.
        /// Syncfusion's layout adds a visibility toggle, a character counter and a floated hint.
        /// </summary>
        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty =
            BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty CharMaxLengthProperty =
            BindableProperty.Create(nameof(CharMaxLength), typeof(int), typeof(SfTextInputLayout), int.MaxValue);

        public static readonly BindableProperty ShowCharCountProperty =
            BindableProperty.Create(nameof(ShowCharCount), typeof(bool), typeof(SfTextInputLayout), false);

        /// <summary>
        /// The error label here is hidden whenever HasError is false, so no room is kept for it
        /// whatever this is set to. Syncfusion reserves that space while this is true.
        /// </summary>
        public static readonly BindableProperty ReserveSpaceForAssistiveLabelsProperty =
            BindableProperty.Create(nameof(ReserveSpaceForAssistiveLabels), typeof(bool), typeof(SfTextInputLayout), true);

        public static readonly BindableProperty IsHintAlwaysFloatedProperty =
            BindableProperty.Create(nameof(IsHintAlwaysFloated), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout));

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public View InputView
        {
            get => (View)GetValue(InputViewProperty);
            set => SetValue(InputViewProperty, value);
        }

        public View LeadingView
        {
            get => (View)GetValue(LeadingViewProperty);
            set => SetValue(LeadingViewProperty, value);
        }

        public ViewPosition LeadingViewPosition
        {
            get => (ViewPosition)GetValue(LeadingViewPositionProperty);
            set => SetValue(LeadingViewPositionProperty, value);
        }

        public bool EnablePasswordVisibilityToggle
        {
            get => (bool)GetValue(EnablePasswordVisibilityToggleProperty);
            set => SetValue(EnablePasswordVisibilityToggleProperty, value);
        }

        public int CharMaxLength
        {
            get => (int)GetValue(CharMaxLengthProperty);
            set => SetValue(CharMaxLengthProperty, value);
        }

        public bool ShowCharCount
        {
            get => (bool)GetValue(ShowCharCountProperty);
            set => SetValue(ShowCharCountProperty, value);
        }

        public bool ReserveSpaceForAssistiveLabels
        {
            get => (bool)GetValue(ReserveSpaceForAssistiveLabelsProperty);
            set => SetValue(ReserveSpaceForAssistiveLabelsProperty, value);
        }

        public bool IsHintAlwaysFloated
        {
            get => (bool)GetValue(IsHintAlwaysFloatedProperty);
            set => SetValue(IsHintAlwaysFloatedProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        readonly Label _HintLabel = new Label();
        readonly Label _ErrorLabel = new Label();

        public SfTextInputLayout()
        {
            _HintLabel.SetBinding(Label.TextProperty, new Binding(nameof(Hint), source: this));
            _ErrorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));
            _ErrorLabel.SetBinding(IsVisibleProperty, new Binding(nameof(HasError), source: this));
            Arrange();
        }

        // The content is rebuilt whenever the input or leading view changes: hint, leading view,
        // input view, error text.
        void Arrange()
        {
            var layout = new StackLayout { Spacing = 0 };
            layout.Children.Add(_HintLabel);
            // This stub stacks the leading view above the input view and never reads
            // LeadingViewPosition. Syncfusion places the leading view beside the input, inside or
            // outside its border.
            if (LeadingView != null)
                layout.Children.Add(LeadingView);
            if (InputView != null)
                layout.Children.Add(InputView);
            layout.Children.Add(_ErrorLabel);
            Content = layout;
        }
    }
}
