/*
 * Pairs a CheckBox with a caption label in a horizontal stack. IsChecked binds both ways between
 * this view and the box, so a change on either side updates the other. A tap on the caption passes
 * the CheckBox itself to Utilities.LabeledCheckbox.CheckedCommand.
 */
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    /// <summary>
    /// A check box with its caption; tapping the caption toggles the box as well.
    /// </summary>
    public class LabeledCheckbox : ContentView
    {
        /// <summary>
        /// TwoWay is the default mode, so an outside binding on IsChecked writes the state back to
        /// its source without naming a mode.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(LabeledCheckbox), false, BindingMode.TwoWay);

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(LabeledCheckbox));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public LabeledCheckbox()
        {
            var checkBox = new CheckBox();
            // source: this ties the box to this control's own IsChecked rather than to the binding
            // context, and TwoWay carries taps on the box back into IsChecked.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));

            // Fully qualified, because inside this class the Label property hides the
            // Xamarin.Forms.Label type name.
            var caption = new Xamarin.Forms.Label { VerticalTextAlignment = TextAlignment.Center };
            caption.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            // The command gets the CheckBox as its parameter, and whatever it changes on the box
            // reaches IsChecked through the binding above.
            caption.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = Utilities.LabeledCheckbox.CheckedCommand,
                CommandParameter = checkBox
            });

            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { checkBox, caption } };
        }
    }
}
