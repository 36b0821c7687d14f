/*
 * Code-behind for a compiled XAML navigation view that adds no logic beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable once CheckNamespace
namespace eBill.Forms.PasswordRecovery
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterCodeView : IS.Widgets.Views.NavigationItem
    {
        public EnterCodeView()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
