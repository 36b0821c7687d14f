/*
 * Partial page class whose constructor only builds its XAML-declared layout.
 */
namespace eBill.Forms.TroubleTickets;

public partial class TroubleTicketListPage  
{
	#region Constructors
    
	public TroubleTicketListPage()
	{
		// Must run before any code uses the page's named controls.
		InitializeComponent();
	}

	#endregion
}
