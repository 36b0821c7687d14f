/*
 * Code-behind for a Frame whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.MyRouter.PortForwarding
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PortForwardView : Frame
	{
		public PortForwardView()
		{
			// Builds the XAML-defined children; named elements are null before this call.
			InitializeComponent();
		}
	}
}
