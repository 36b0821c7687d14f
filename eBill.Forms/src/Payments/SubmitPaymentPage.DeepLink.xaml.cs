/*
 * Overrides the payment page's deep-link hook with one that does nothing and does not call the
 * base page's version.
 */
using System.Threading.Tasks;
using IS.Redux.Navigation.Internal;
using eBill.Forms.Controls;
using eBill.ViewModels;
using eBill.ViewModels.Account;
using eBill.ViewModels.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IS.AppBases.VM;
using IS.AppBases.VM.State;
using IS.Licensing.Forms;
using Syncfusion.SfBusyIndicator.XForms;
using eBill.Forms.BasePages;

namespace eBill.Forms.Payments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitPaymentPage : BasePage
    {
        protected override Task OnDeepLinkedAsync()
        {
            // An already completed task lets any caller awaiting this hook continue at once.
            return Task.CompletedTask;
        }
    }
}
