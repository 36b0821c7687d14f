/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconResources : ResourceDictionary
    {
        public IconResources()
        {
            // Loads the XAML-declared entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
