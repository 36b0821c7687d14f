/*
 * Shows a terms-and-conditions web view and submits a payment once the terms are accepted.
 * JavaScript callbacks from the web view set its height, and tapped http links open outside the
 * page. On submit, the page captures its scrolling content as bytes and passes them to the view
 * model's submit command. AcceptTermsCommand lets bound content set the acceptance checkbox.
 */
using eBill.Forms.Controls;
using eBill.Forms.Plugins;
using eBill.ViewModels.Payments;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Command = Xamarin.Forms.Command;

namespace eBill.Forms.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitPaymentPage : BasePages.BasePage
    {
        /// <summary>
        /// Bindable so that XAML or web content bindings can reach the command, which the page
        /// alone assigns.
        /// </summary>
        public static readonly BindableProperty AcceptTermsCommandProperty =
            BindableProperty.Create(nameof(AcceptTermsCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(SubmitPaymentPage));


        private IViewCapturer ViewCapturer { get; }

        private SubmitPaymentViewModel ViewModel => (SubmitPaymentViewModel)BindingContext;

        public System.Windows.Input.ICommand AcceptTermsCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(AcceptTermsCommandProperty);
            private set => SetValue(AcceptTermsCommandProperty, value);
        }

        public SubmitPaymentPage(IViewCapturer viewCapturer)
        {
            ViewCapturer = viewCapturer;
            // The parameter is cast to bool, so a non-bool value throws when the command runs.
            AcceptTermsCommand = new Command((object val) => AcceptTerms((bool)val));

            InitializeComponent();

            // Keeps the web view's requested width equal to the page's current width.
            TermsWebView.SetBinding(WidthRequestProperty, new Binding(nameof(Width), source: this));

            BindableLayout.SetItemTemplate(AutoRenewLayout, CreateAutoRenewItemTemplate());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Each layout pass shrinks the web view to 10 units, and it grows again only when
            // OnWebviewCallback receives an OnHeightChange.
            TermsWebView.HeightRequest = 10;
            base.OnSizeAllocated(width, height);
        }

        private void AcceptTerms(bool checkedState)
        {
            AcceptanceCheckBox.IsChecked = checkedState;
        }

        private void OnLinkClicked(object sender, WebNavigatingEventArgs e)
        {
            // Matches both http and https; any other scheme keeps navigating inside the web view.
            if (e.Url.StartsWith("http"))
            {
                try
                {
                    // The task is discarded, so the catch handles only synchronous errors such as
                    // a malformed Uri.
                    _ = Launcher.OpenAsync(new Uri(e.Url));
                }
                catch (Exception) { } // Ignore errors
                e.Cancel = true;
            }
        }

        private async void OnSubmitRequested(object sender, EventArgs e)
        {
            // A null capture is reported to the user as a failed acceptance, and nothing is
            // submitted.
            var captureBytes = ViewCapturer.Capture(ScrollingChild, SubmitStack);
            if (captureBytes == null)
            {
                await DisplayAlert("Error", "Please accept the Terms and Conditions again. If the issue persists, contact your provider.", "Ok");
            }
            else if (ViewModel.SubmitPaymentCommand.CanExecute())
            {
                ViewModel.SubmitPaymentCommand.Execute(captureBytes);
            }
            else
            {
                await DisplayAlert("Error", "Could not submit payment. Please try again.", "OK");
            }
        }

        private void OnWebviewCallback(object sender, JavascriptCallbackArgs e)
        {
            // HeightRequest is set on the main thread, whichever thread raised the callback.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    if (e.Method == "OnHeightChange")
                    {
                        // Callbacks with any other method name are ignored.
                        TermsWebView.HeightRequest = e.Parameters.ToObject<HeightChanged>().Height;
                    }
                });
        }
    }
}
