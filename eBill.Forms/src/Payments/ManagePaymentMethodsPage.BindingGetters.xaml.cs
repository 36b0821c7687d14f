/*
 * Loads the page's markup and supplies binding getters that read values from a
 * ManagePaymentMethodsViewModel. Each getter returns a pair of the value and a flag. The flag is
 * true only when the read reached its value, so a null view model yields a default value with
 * false rather than throwing.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.Payments;
using System;
using Xamarin.Forms;
using Reactive.Bindings;
using RaltaTix.Functional;

namespace eBill.Forms.Payments
{
    [Xamarin.Forms.Xaml.XamlFilePath("Payments\\ManagePaymentMethodsPage.xaml")]
    public partial class ManagePaymentMethodsPage : BasePage
    {
        /// <summary>
        /// Set by __InitComponentRuntime from the element named ManagePaymentOptionsPage; it stays
        /// null until that method runs.
        /// </summary>
        private BasePage ManagePaymentOptionsPage;

        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml<ManagePaymentMethodsPage>(this, typeof(ManagePaymentMethodsPage));
            // Runs after LoadFromXaml so that the named element exists to be found.
            ManagePaymentOptionsPage = NameScopeExtensions.FindByName<BasePage>(this, "ManagePaymentOptionsPage");
        }

        private static ValueTuple<PaymentViewModelStatus, bool> GetStatus(ManagePaymentMethodsViewModel viewModel)
        {
            // A null view model or a null Status both reach the default branch, giving the default
            // status with false.
            var status = viewModel?.Status;
            if (status != null)
                return new ValueTuple<PaymentViewModelStatus, bool>(status.Value, true);
            return default(ValueTuple<PaymentViewModelStatus, bool>);
        }

        private static ValueTuple<ReactiveCommand, bool> GetLoadPaymentMethodsCommand(ManagePaymentMethodsViewModel viewModel)
        {
            // The flag reflects only the view model, so a null command is still returned with
            // true.
            if (viewModel != null)
                return new ValueTuple<ReactiveCommand, bool>(viewModel.LoadPaymentMethodsCommand, true);
            return default(ValueTuple<ReactiveCommand, bool>);
        }

        private static ValueTuple<Lst<PaymentWrapper>?, bool> GetPaymentOptions(ManagePaymentMethodsViewModel viewModel)
        {
            var paymentOptions = viewModel?.PaymentOptions;
            if (paymentOptions != null)
                return new ValueTuple<Lst<PaymentWrapper>?, bool>(paymentOptions.Value, true);
            return default(ValueTuple<Lst<PaymentWrapper>?, bool>);
        }

        private static ValueTuple<ReactiveCommand, bool> GetBeginCreatePaymentMethodCommand(ManagePaymentMethodsViewModel viewModel)
        {
            if (viewModel != null)
                return new ValueTuple<ReactiveCommand, bool>(viewModel.BeginCreatePaymentMethodCommand, true);
            return default(ValueTuple<ReactiveCommand, bool>);
        }
    }
}
