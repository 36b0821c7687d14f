/*
 * Code-behind page, derived from BasePage, that only loads its XAML-declared layout.
 */
using eBill.Forms.BasePages;

namespace eBill.Forms.Prepaid
{
    public partial class PrepaidManagementPage : BasePage
    {
        public PrepaidManagementPage()
        {
            InitializeComponent();
        }
    }
}
