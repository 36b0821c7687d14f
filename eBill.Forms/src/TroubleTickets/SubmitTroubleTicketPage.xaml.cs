/*
 * Code-behind for the trouble-ticket submission page, whose command toggles a tapped service in or
 * out of the bound view model's selected services.
 */
using Syncfusion.XForms.TextInputLayout;
using eBill.Forms.BasePages;
using eBill.Forms.Helpers;
using eBill.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.TroubleTickets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitTroubleTicketPage : BasePage
    {
        public Command<Service> SelectedTroubleTicketServiceCommand { get; }

        public SubmitTroubleTicketPage()
        {
            SelectedTroubleTicketServiceCommand = new Command<Service>(service =>
            {
                // The command expects the page's BindingContext to already be a
                // SubmitTroubleTicketViewModel when it runs.
                var viewModel = (ViewModels.TroubleTickets.SubmitTroubleTicketViewModel)BindingContext;

                // Toggle: a first tap adds the service and a second tap removes it, so this
                // command never adds a duplicate.
                if (viewModel.SelectedServices.Contains(service))
                {
                    viewModel.SelectedServices.Remove(service);
                }
                else
                {
                    viewModel.SelectedServices.Add(service);
                }
            });

            // The command is assigned before InitializeComponent, so XAML bindings that read it
            // find it already set.
            InitializeComponent();
        }
    }
}
