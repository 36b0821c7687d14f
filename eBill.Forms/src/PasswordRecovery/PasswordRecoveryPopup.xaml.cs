using eBill.Forms.BasePages;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.PasswordRecovery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordRecoveryPopup : PopupPageBase
    {
        /// <summary>
        /// Hosts the five recovery steps; the view model's RecoveryProgress picks the one shown.
        /// </summary>
        public PasswordRecoveryPopup() => InitializeComponent();
    }
}
