/*
 * Code-behind for a compiled XAML page extending BasePage, which adds no logic beyond loading its
 * markup.
 */
using Xamarin.CommunityToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.ViewModels.Settings;

namespace eBill.Forms.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateAppPage : BasePages.BasePage
    {
        public UpdateAppPage()
        {
            InitializeComponent();            
        }
    }
}
