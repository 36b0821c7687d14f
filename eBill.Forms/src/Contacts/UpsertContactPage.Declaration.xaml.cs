using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.ViewModels.Contacts;
using eBill.Forms.BasePages;

namespace eBill.Forms.Contacts
{
    public partial class UpsertContactPage : BasePage
    {

    }
}
