/*
 * Code-behind for a XAML-compiled control template whose constructor loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouterSettingsTemplate : ControlTemplate
    {
        public RouterSettingsTemplate()
        {
            // Generated from the paired XAML; builds the template's contents.
            InitializeComponent();
        }
    }
}
