/*
 * Code-behind for a StackLayout whose content InitializeComponent builds from its XAML.
 */
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public partial class ServerAlertView : StackLayout
    {
        public ServerAlertView()
        {
            InitializeComponent();
        }
    }
}
