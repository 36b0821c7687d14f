/*
 * Code-behind for a XAML resource dictionary whose entries load on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Resources
{
    public partial class GlobalStyles : ResourceDictionary
    {
        public GlobalStyles()
        {
            // Fills this dictionary from the paired XAML markup.
            InitializeComponent();
        }
    }
}
