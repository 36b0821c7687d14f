/*
 * Code-behind for a XAML resource dictionary that loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Resources
{
    public partial class LightResources : ResourceDictionary
    {
        public LightResources()
        {
            // Without this call, none of the XAML-declared resources get added.
            this.InitializeComponent();
        }
    }
}
