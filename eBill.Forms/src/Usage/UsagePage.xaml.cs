/*
 * Code-behind for a XAML page built on BasePage; its constructor only loads the compiled XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.Forms.BasePages;
using eBill.ViewModels.Usage;

namespace eBill.Forms.Usage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsagePage : BasePage
    {
        public UsagePage()
        {
            InitializeComponent();
        }
    }
}
