/*
 * A content view that sets its Content to one of two views according to a bool. All three bindable
 * properties share one change handler, so flipping the flag or replacing either view recomputes
 * which view is shown.
 */
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// Shows TrueContent while ContentSwitch is true and FalseContent otherwise.
    /// </summary>
    public class SwitchableContentView : ContentView
    {
        /// <summary>
        /// Because the default is false, assigning FalseContent shows it even before ContentSwitch
        /// is ever set.
        /// </summary>
        public static readonly BindableProperty ContentSwitchProperty = BindableProperty.Create(nameof(ContentSwitch), typeof(bool), typeof(SwitchableContentView), false, propertyChanged: OnSwitchChanged);

        public static readonly BindableProperty TrueContentProperty = BindableProperty.Create(nameof(TrueContent), typeof(View), typeof(SwitchableContentView), null, propertyChanged: OnSwitchChanged);

        public static readonly BindableProperty FalseContentProperty = BindableProperty.Create(nameof(FalseContent), typeof(View), typeof(SwitchableContentView), null, propertyChanged: OnSwitchChanged);

        public bool ContentSwitch
        {
            get => (bool)GetValue(ContentSwitchProperty);
            set => SetValue(ContentSwitchProperty, value);
        }

        public View TrueContent
        {
            get => (View)GetValue(TrueContentProperty);
            set => SetValue(TrueContentProperty, value);
        }

        public View FalseContent
        {
            get => (View)GetValue(FalseContentProperty);
            set => SetValue(FalseContentProperty, value);
        }

        /// <summary>
        /// The handler reads the current property values rather than its old and new arguments,
        /// since the change may come from any of the three properties. Example: with ContentSwitch
        /// false, setting TrueContent re-runs the handler, and FalseContent stays shown.
        /// </summary>
        private static void OnSwitchChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (SwitchableContentView)bindable;
            view.Content = view.ContentSwitch ? view.TrueContent : view.FalseContent;
        }
    }
}
