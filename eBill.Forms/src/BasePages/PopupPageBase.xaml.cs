/*
 * XAML-compiled popup page deriving from ExtendedPopupPage that only loads its markup on
 * construction.
 */
using IS.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.BasePages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPageBase : ExtendedPopupPage
    {
        public PopupPageBase()
        {
            InitializeComponent();
        }
    }
}
