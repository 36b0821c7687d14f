/*
 * Builds the settings screen in code as four controls stacked inside a scroll view. Each control
 * is bound by path to a member of the settings view model, so it shows or does nothing until a
 * binding context with those members is set.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.Settings;
using Xamarin.Forms;

namespace eBill.Forms.Settings
{
    public partial class ApplicationSettingsPage : BasePage
    {
        public ApplicationSettingsPage()
        {
            // The controls hold only bindings, so their values come from whatever BindingContext
            // the page later receives, which the children inherit.
            Content = CreateContent();
        }

        static View CreateContent()
        {
            var checkForUpdateButton = new Button();
            // nameof yields only the member's name string, which is still resolved by path at run
            // time.
            checkForUpdateButton.SetBinding(Button.CommandProperty, nameof(ApplicationSettingsViewModel.CheckForUpdateCommand));

            var appVersionLabel = new Label();
            appVersionLabel.SetBinding(Label.TextProperty, nameof(ApplicationSettingsViewModel.AppVersion));

            var themePicker = new Picker();
            // String paths step into each member's Value; unlike the nameof bindings, renaming the
            // member would not be caught at compile time.
            themePicker.SetBinding(Picker.ItemsSourceProperty, "Themes.Value");
            // TwoWay sends the user's pick back into SelectedTheme.Value instead of only
            // displaying it.
            themePicker.SetBinding(Picker.SelectedItemProperty, "SelectedTheme.Value", BindingMode.TwoWay);

            var signOutButton = new Button();
            signOutButton.SetBinding(Button.CommandProperty, nameof(ApplicationSettingsViewModel.SignOutCommand));

            // Child order is the top-to-bottom order on screen.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        checkForUpdateButton,
                        appVersionLabel,
                        themePicker,
                        signOutButton,
                    }
                }
            };
        }
    }
}
