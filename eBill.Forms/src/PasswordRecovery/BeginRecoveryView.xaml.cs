/*
 * Code-behind for a XAML-defined NavigationItem page whose only behavior is loading its markup
 * when constructed.
 */
using eBill.ViewModels.PasswordRecovery;
using IS.Widgets.Views;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.PasswordRecovery
{
    public partial class BeginRecoveryView : NavigationItem
    {
        public BeginRecoveryView()
        {
            // Builds the elements declared in the XAML, so code using them must come after this
            // call.
            InitializeComponent();
        }
    }
}
