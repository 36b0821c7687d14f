/*
 * Shows a popup whose web view loads the URLs a payment view model publishes. Once the binding
 * context is that view model, each URL it emits becomes the web view's source. A JavaScript error
 * callback puts the container into an error state with a message, and layout stretches the content
 * to the popup's full size.
 */
using eBill.ViewModels.Payments;
using Reactive.Bindings.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.Forms.Controls;
using System.Reactive.Disposables;
using eBill.Models;
using Syncfusion.XForms.Buttons;
using Newtonsoft.Json;

namespace eBill.Forms.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPaymentMethodPopup : BasePages.PopupPageBase
    {
        public AddPaymentMethodPopup()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is AddPaymentMethodViewModel vm)
            {
                // The subscription joins the view model's disposables, so disposing the view model
                // ends it.
                vm.AddCreditCardUrl.Subscribe(url =>
                {
                    WebContainer.WebView.Source = new UrlWebViewSource { Url = url };
                }).AddTo(vm.Disposables);
            }
        }

        private void OnHardError(object sender, JavascriptCallbackArgs callback)
        {
            // The callback's parameters are converted to an error object, and only its user-facing
            // message is shown.
            var error = callback.Parameters.ToObject<EBillError>();
            WebContainer.ErrorMessage = error.UserMessage;
            WebContainer.State = WebViewState.Errored;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The requested size is set before the base layout runs, so the content fills the
            // whole area the popup receives.
            Content.WidthRequest = width;
            Content.HeightRequest = height;
            base.LayoutChildren(x, y, width, height);
        }
    }
}
