/*
 * A navigation item view whose only code builds its XAML-declared content.
 */
namespace eBill.Forms.PasswordRecovery
{
	public partial class EnterRecoveryAnswerView : global::IS.Widgets.Views.NavigationItem
	{
		public EnterRecoveryAnswerView()
		{
			// Generated from the XAML markup; without it no declared content loads.
			InitializeComponent();
		}
	}
}
