/*
 * Code-behind for a XAML view derived from NavigationItem; its constructor only loads the
 * markup-declared layout.
 */
using IS.Widgets.Views;
using IS.Widgets.Extensions;
using IS.Widgets.Utilities.Validation;
using Xamarin.Forms;
using eBill.ViewModels.PasswordRecovery;

namespace eBill.Forms.PasswordRecovery {
    public partial class ChoosingRecoveryOptionView : NavigationItem {

        public ChoosingRecoveryOptionView() :
            base() {

            // Builds the controls declared in XAML, so any code touching named elements must run
            // after this call.
            InitializeComponent();
        }
    }
}
