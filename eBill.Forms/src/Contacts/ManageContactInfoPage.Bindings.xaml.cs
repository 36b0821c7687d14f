/*
 * Links the contact page's controls to data through bindings built in code. The constructor builds
 * the controls, stores the view model, then sets up the bindings. Each path names a ContactWrapper
 * member or a nested member such as DeliveryAddress.City, resolved against the binding context
 * each control inherits. Address and phone entries are two-way, so typed text flows back to the
 * source; labels, the check box and the email entry only display values.
 */
using eBill.ViewModels.Contacts;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.Forms.BasePages;

namespace eBill.Forms.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Contacts\\ManageContactInfoPage.xaml")]
    public partial class ManageContactInfoPage : BasePage
    {
        /// <summary>
        /// The named controls exist only after InitializeComponent, so this must run after it.
        /// </summary>
        private void SetupBindings()
        {
            // The "." path passes the whole bound object to the command, not one of its
            // properties.
            DeleteButton.SetBinding(Button.CommandParameterProperty, ".");

            NameLabel.SetBinding(Label.TextProperty, nameof(ContactWrapper.Name));
            // OneWay means ticking the box changes only what is shown; IsPrimary itself is never
            // written.
            PrimaryCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ContactWrapper.IsPrimary), BindingMode.OneWay);
            PrimaryLabel.SetBinding(IsVisibleProperty, nameof(ContactWrapper.IsPrimary));
            ContactTypeLabel.SetBinding(Label.TextProperty, nameof(ContactWrapper.ContactType));

            // Dotted paths reach through DeliveryAddress, and TwoWay writes edits into that nested
            // object.
            AddressLine1Entry.SetBinding(Entry.TextProperty, "DeliveryAddress.AddressLine1", BindingMode.TwoWay);
            AddressLine2Entry.SetBinding(Entry.TextProperty, "DeliveryAddress.AddressLine2", BindingMode.TwoWay);
            AddressLine3Entry.SetBinding(Entry.TextProperty, "DeliveryAddress.AddressLine2", BindingMode.TwoWay);
            CityEntry.SetBinding(Entry.TextProperty, "DeliveryAddress.City", BindingMode.TwoWay);
            StateEntry.SetBinding(Entry.TextProperty, "DeliveryAddress.StateAbbreviation", BindingMode.TwoWay);
            PostalCodeEntry.SetBinding(Entry.TextProperty, "DeliveryAddress.PostalCode", BindingMode.TwoWay);

            PrimaryPhoneEntry.SetBinding(Entry.TextProperty, "PrimaryPhone.Phone", BindingMode.TwoWay);
            SecondaryPhoneEntry.SetBinding(Entry.TextProperty, "SecondaryPhone.Phone", BindingMode.TwoWay);

            EmailAddressLabel.SetBinding(Label.TextProperty, nameof(ContactWrapper.EmailAddress));
            // The entry shows the address, but edits are not written back.
            EmailAddressEntry.SetBinding(Entry.TextProperty, nameof(ContactWrapper.EmailAddress), BindingMode.OneWay);

            SaveButton.SetBinding(Button.CommandParameterProperty, ".");
            // Save is enabled only while IsEditable is true.
            SaveButton.SetBinding(IsEnabledProperty, nameof(ContactWrapper.IsEditable));
        }

        public ManageContactInfoPage(ManageContactInfoPageViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;

            // Sets up the binding context and all the binding paths for the vm/v
            SetupBindings();

            SetOrientationDependentUi();

        }

    }
}
