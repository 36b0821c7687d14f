/*
 * Shows a popup offering a corrected and an original contact address, and records which one the
 * user picks. The view's bindings reach the properties here because the popup is its own binding
 * context. SelectAddressCommand stores the tapped address in Selected, and ConfirmCommand closes
 * the popup. Closing it by the background or the back button clears Selected instead.
 */
using eBill.Forms.BasePages;
using eBill.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace eBill.Forms.Contacts
{
    public partial class ChooseContactAddressPopup
    {
        public static readonly BindableProperty CorrectedProperty = BindableProperty.Create(nameof(Corrected), typeof(ContactAddress), typeof(ChooseContactAddressPopup));

        public static readonly BindableProperty OriginalProperty = BindableProperty.Create(nameof(Original), typeof(ContactAddress), typeof(ChooseContactAddressPopup));

        public static readonly BindableProperty SelectAddressCommandProperty = BindableProperty.Create(nameof(SelectAddressCommand), typeof(Command), typeof(ChooseContactAddressPopup));

        public static readonly BindableProperty ConfirmCommandProperty = BindableProperty.Create(nameof(ConfirmCommand), typeof(Command), typeof(ChooseContactAddressPopup));

        public static readonly BindableProperty SelectedProperty = BindableProperty.Create(nameof(Selected), typeof(ContactAddress), typeof(ChooseContactAddressPopup));

        public ContactAddress? Corrected
        {
            get => (ContactAddress?)GetValue(CorrectedProperty);
            set => SetValue(CorrectedProperty, value);
        }

        public ContactAddress? Original
        {
            get => (ContactAddress?)GetValue(OriginalProperty);
            set => SetValue(OriginalProperty, value);
        }

        public Command SelectAddressCommand
        {
            get => (Command)GetValue(SelectAddressCommandProperty);
            set => SetValue(SelectAddressCommandProperty, value);
        }

        public Command ConfirmCommand
        {
            get => (Command)GetValue(ConfirmCommandProperty);
            set => SetValue(ConfirmCommandProperty, value);
        }

        /// <summary>
        /// The setter is private, so only the select command and the two dismissal overrides change
        /// this value.
        /// </summary>
        public ContactAddress? Selected
        {
            get => (ContactAddress?)GetValue(SelectedProperty);
            private set => SetValue(SelectedProperty, value);
        }

        public ChooseContactAddressPopup(ContactAddress? corrected, ContactAddress? original)
        {
            Corrected = corrected;
            Original = original;

            SelectAddressCommand = new Command(address =>
            {
                // The command parameter is cast straight to ContactAddress; a null parameter sets
                // Selected to null.
                var au = (ContactAddress?)address;
                Selected = au;
            });
            ConfirmCommand = new Command(() =>
            {
                // Confirming leaves Selected as it is, so the last address picked stays after the
                // popup closes.
                PopupNavigation.Instance.PopAsync();
            });

            // This is set before InitializeComponent so the XAML bindings resolve against this
            // popup's properties.
            BindingContext = this;
            InitializeComponent();
        }

        protected override bool OnBackgroundClicked()
        {
            // A dismissal counts as no choice, so any earlier pick is dropped before the base
            // handler runs.
            Selected = null;
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            Selected = null;
            return base.OnBackButtonPressed();
        }
    }
}
