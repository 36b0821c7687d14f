/*
 * Backs the account registration page with a bindable invoice sample URL and a bindable command
 * that opens a popup showing that sample. The command is created before InitializeComponent, so it
 * already exists when the XAML loaded there binds to it. The URL is read only when the command
 * runs, so a value set later is still used.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.AccountRegistration;
using eBill.ViewModels.Alerts;
using RaltaTix.Functional;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace eBill.Forms.AccountRegistration
{
    /// <summary>
    /// Implements a register account page
    /// </summary>
    
    public partial class RegisterAccountPage : BasePage
    {
        public string InvoiceSampleUrl
        {
            get => (string)GetValue(InvoiceSampleUrlProperty);
            set => SetValue(InvoiceSampleUrlProperty, value);
        }

        /// <summary>
        /// Registered with no default value, so InvoiceSampleUrl is null until set, and a popup
        /// opened before then is given null.
        /// </summary>
        public static readonly BindableProperty InvoiceSampleUrlProperty = BindableProperty.Create(
            nameof(InvoiceSampleUrl),
            typeof(string),
            typeof(RegisterAccountPage));

        public Command ShowInvoiceSample
        {
            get => (Command)GetValue(ShowInvoiceSampleProperty);
            set => SetValue(ShowInvoiceSampleProperty, value);
        }

        public static readonly BindableProperty ShowInvoiceSampleProperty = BindableProperty.Create(
            nameof(ShowInvoiceSample),
            typeof(Command),
            typeof(RegisterAccountPage));

        public RegisterAccountPage()
        {
            ShowInvoiceSample = new Command(() =>
            {
                var popup = new InvoiceSamplePopup(this.InvoiceSampleUrl);

                // The returned task is not awaited, so the command returns as soon as the push
                // starts.
                PopupNavigation.Instance.PushAsync(popup);
            });

            InitializeComponent();
            
        }

        // When the binding context changes, it is safe to bind to events on the view model
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context type, including null, skips the subscription.
            if (this.BindingContext is RegisterAccountViewModel viewModel)
            {
                viewModel.Messages.Subscribe((Lst<AlertWrapper> x) =>
                {
                    foreach (var m in x)
                    {
                       
                    }
                });

               
            }
        }


    }
}
