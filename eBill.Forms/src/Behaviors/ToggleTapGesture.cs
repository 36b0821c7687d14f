/*
 * Lets a tap on any view flip a separate CheckBox or Switch, which is named through an attached
 * property. Setting that property puts one tap recognizer on the host view, guarded by a private
 * flag. Each tap reads whichever target is current at that moment, so retargeting needs no new
 * recognizer.
 */
using Xamarin.Forms;

namespace eBill.Forms.Behaviors
{
    public static class ToggleTapGesture
    {
        public static readonly BindableProperty ToggleViewProperty =
            BindableProperty.CreateAttached("ToggleView",
                typeof(View),
                typeof(ToggleTapGesture),
                default,
                BindingMode.OneWay, 
                default,
                (bindable, value, newValue) =>
                {
                    // This runs on every value change; the tap recognizer is added to the element
                    // only once.
                    OnViewChanged((View)bindable);
                });

        /// <summary>
        /// This flag is stored on the host view itself, so each view tracks on its own whether it
        /// already carries the recognizer.
        /// </summary>
        private static readonly BindableProperty TapAddedProperty =
            BindableProperty.CreateAttached("TapAdded", typeof(bool), typeof(ToggleTapGesture), false);

        private static void OnViewChanged(View bindable)
        {
            if ((bool)bindable.GetValue(TapAddedProperty))
                return;
            bindable.SetValue(TapAddedProperty, true);
            bindable.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The target is read when the tap happens, not when the recognizer is added. A
                    // null target or any other view type makes the tap do nothing.
                    var view = GetToggleView(bindable);
                    // CheckBox is tested before Switch, and each branch returns after flipping its
                    // value.
                    if (view is CheckBox toggle2)
                    {
                        toggle2.IsChecked = !toggle2.IsChecked;
                        return;
                    }

                    if (view is Switch toggle)
                    {
                        toggle.IsToggled = !toggle.IsToggled;
                        return;
                    }
                })
            });
        }

        public static View GetToggleView(BindableObject bindable) => (View)bindable.GetValue(ToggleViewProperty);
        public static void SetToggleView(BindableObject bindable, View value) => bindable.SetValue(ToggleViewProperty, value);
    }
}
