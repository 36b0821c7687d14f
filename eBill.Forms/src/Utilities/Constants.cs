/*
 * Collects app-wide UI constants: font family names, the unselected tab color for the light and
 * dark themes, and named icons that each pair one of those font names with a glyph string. Icon is
 * a read-only pair whose values are set once in its constructor.
 */
using Xamarin.Forms;

namespace eBill.Forms.Utilities
{
    public static class Constants
	{
		/// <summary>
		/// These names are stored as an Icon's Font, so each must match a font family the app
		/// registers under the same name.
		/// </summary>
		public const string FontAwesomeSolid = "fa-solid";
		public const string FontAwesomeBrand = "fa-brands-regular";
		public const string FontAwesomeRegular = "fa-regular";

		public static class Light
		{
			/// <summary>
			/// Color.FromHex reads eight digits as alpha followed by RGB, so 77 gives white at
			/// roughly 47 percent opacity; Dark uses black at the same alpha.
			/// </summary>
			public static readonly Color UnselectedTabColor = Color.FromHex("#77ffffff");
		}

		public static class Dark
		{
			public static readonly Color UnselectedTabColor = Color.FromHex("#77000000");
		}

		public static class Icons
		{
			public static readonly Icon Home = new Icon(FontAwesomeSolid, "\uF015");
			public static readonly Icon Invoices = new Icon(FontAwesomeSolid, "\uF15C");
			public static readonly Icon Dashboard = new Icon(FontAwesomeSolid, "\uF141");
			public static readonly Icon Usage = new Icon(FontAwesomeSolid, "\uF080");
			public static readonly Icon Directory = new Icon(FontAwesomeRegular, "\uF2B9");
			public static readonly Icon PaymentHistory = new Icon(FontAwesomeRegular, "\uF073");
			public static readonly Icon TroubleTicket = new Icon(FontAwesomeSolid, "\uF059");
            public static readonly Icon InvoiceSetting = new Icon(FontAwesomeSolid, "\uF571");
            public static readonly Icon ManageAutopay = new Icon(FontAwesomeSolid, "\uF2F1");
			public static readonly Icon ContactInfo = new Icon(FontAwesomeSolid, "\uF2C2");
			public static readonly Icon PasswordAndSecurity = new Icon(FontAwesomeSolid, "\uF023");
			public static readonly Icon EmailAndUsername = new Icon(FontAwesomeSolid, "\uF044");
			public static readonly Icon Logout = new Icon(FontAwesomeSolid, "\uF011");

			/// <summary>
			/// Same font and glyph as ManageAutopay, so both icons render identically.
			/// </summary>
			public static readonly Icon Refresh = new Icon(FontAwesomeSolid, "\uF2F1");
            public static readonly Icon Add = new Icon(FontAwesomeSolid, "\uF067");
            public static readonly Icon Delete = new Icon(FontAwesomeSolid, "\uF1F8");
            public static readonly Icon Bars = new Icon(FontAwesomeSolid, "\uF0C9");
        }
	}

	public class Icon
	{
		public string Font { get; }
		public string Glyph { get; }

		public Icon(string font, string glyph)
		{
			Font = font;
			Glyph = glyph;
		}
	}
}
