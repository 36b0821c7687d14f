/*
 * A StackLayout whose children must all be RadioButtons, kept in step with a two-way bindable
 * SelectedValue. Checking a child copies its Value into SelectedValue, and setting SelectedValue
 * rechecks every child by comparing Values with Equals.
 */
using System.Linq;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public  class RadioLayout : StackLayout
    {
        public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(propertyName: nameof(SelectedValue),
            returnType: typeof(object), declaringType: typeof(RadioLayout), defaultValue: default(object), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) => ((RadioLayout)bindable)?.OnSelectionChanged());
        void OnSelectionChanged() => UpdateCheckedStatus();

        public object SelectedValue
        {
            get
            {
                return GetValue(SelectedValueProperty);
            }
            set
            {
                SetValue(SelectedValueProperty, value);
            }
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            // Any child that is not a RadioButton throws InvalidCastException here.
            var radio = (RadioButton)child;
            if (Equals(radio.Value, this.SelectedValue))
            {
                radio.IsChecked = true;
            }
            // Removing first keeps the handler attached only once if the same child is added
            // again.
            radio.CheckedChanged -= OnRadioValueChanged;
            radio.CheckedChanged += OnRadioValueChanged;
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
            ((RadioButton)child).CheckedChanged -= OnRadioValueChanged;
        }

        void OnRadioValueChanged(object sender, CheckedChangedEventArgs e)
        {
            var radio = (RadioButton)sender;
            // Unchecking events are ignored, so SelectedValue keeps the last checked Value.
            if (radio.IsChecked)
            {
                SelectedValue = radio.Value;
                // When the Value equals the current SelectedValue, no property change fires, so
                // this call still unchecks the other children.
                UpdateCheckedStatus();
            }
        }

        void UpdateCheckedStatus()
        {
            foreach (var radio in this.Children.Cast<RadioButton>())
            {
                // Detaching stops this loop's own IsChecked changes from re-entering
                // OnRadioValueChanged.
                radio.CheckedChanged -= OnRadioValueChanged;
                radio.IsChecked = Equals(radio.Value, SelectedValue);
                radio.CheckedChanged += OnRadioValueChanged;
            }
        }
    }
}
