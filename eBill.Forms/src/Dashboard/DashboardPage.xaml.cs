/*
 * Builds the dashboard page and gives its prepaid plans list a code-built item template.
 */
using Xamarin.Forms;

namespace eBill.Forms.Dashboard
{
    public partial class DashboardPage : BasePages.BasePage
    {
        public DashboardPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates PrepaidPlansLayout; LoadDataTemplate
            // builds each item's view.
            BindableLayout.SetItemTemplate(PrepaidPlansLayout, new DataTemplate(LoadDataTemplate));
        }
    }
}
