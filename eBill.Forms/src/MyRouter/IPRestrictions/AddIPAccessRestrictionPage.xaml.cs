/*
 * Code-behind for a XAML page, compiled at build time, whose constructor only builds the UI
 * declared in its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IS.Redux.Navigation;

using eBill.Forms.BasePages;

using eBill.ViewModels.MyRouter.IPRestrictions;

namespace eBill.Forms.MyRouter.IPRestrictions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddIPAccessRestrictionPage : BasePage
    {
        public AddIPAccessRestrictionPage()
        {
            // Named XAML elements stay null until this call has built them.
            InitializeComponent();
        }
    }
}
