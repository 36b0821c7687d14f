/*
 * Declares two XAML-attachable properties under the name NavigationPage: a bool
 * ConfirmBackNavigation that defaults to false and a string ConfirmationText that defaults to
 * null. Each has the static Get/Set pair XAML needs to set it as NavigationPage.PropertyName on
 * any BindableObject. Values are stored per object through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace eBill.Forms.Behaviors
{
    public static class NavigationPage
    {
        public static readonly BindableProperty ConfirmBackNavigationProperty =
            BindableProperty.CreateAttached("ConfirmBackNavigation", typeof(bool), typeof(NavigationPage), false);

        public static bool GetConfirmBackNavigation(BindableObject bindable)
        {
            return (bool)bindable.GetValue(ConfirmBackNavigationProperty);
        }

        public static void SetConfirmBackNavigation(BindableObject bindable, bool value)
        {
            bindable.SetValue(ConfirmBackNavigationProperty, value);
        }

        public static readonly BindableProperty ConfirmationTextProperty =
            BindableProperty.CreateAttached("ConfirmationText", typeof(string), typeof(NavigationPage), null);

        public static string GetConfirmationText(BindableObject bindable)
        {
            return (string)bindable.GetValue(ConfirmationTextProperty);
        }

        public static void SetConfirmationText(BindableObject bindable, string value)
        {
            bindable.SetValue(ConfirmationTextProperty, value);
        }
    }
}
