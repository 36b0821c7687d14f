/*
 * Backs a XAML resource dictionary that is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontSizes : ResourceDictionary
	{
		public FontSizes ()
		{
			// Loads the entries declared in the paired XAML into this dictionary.
			InitializeComponent ();
		}
	}
}
