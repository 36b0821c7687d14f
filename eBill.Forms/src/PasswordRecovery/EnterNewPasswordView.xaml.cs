/*
 * Code-behind for a precompiled XAML view; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.PasswordRecovery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterNewPasswordView
    {
        public EnterNewPasswordView()
        {
            // Builds the XAML-declared elements; named fields stay null until this runs.
            InitializeComponent();
        }
    }
}
