/*
 * Frame subclass whose visual content is loaded from its XAML markup.
 */
using Xamarin.Forms;

using eBill.ViewModels.Alerts;
using eBill.Forms.Converters;


namespace eBill.Forms.Controls
{
	public partial class AlertBubble : Frame
	{
		public AlertBubble()
		{
			// Builds the child elements declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
