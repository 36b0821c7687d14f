/*
 * Code-behind for a XAML-defined page derived from BasePage; its only work is loading the markup.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels;
using eBill.ViewModels.SettleFlow;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Contacts
{
    [XamlFilePath("Contacts\\ManageContactInfoPage.xaml")]
    public partial class ManageContactInfoPage: BasePage
    {
        public ManageContactInfoPage()
        {
            // Builds the XAML layout; named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
