/*
 * Provides a Xamarin.Forms resource dictionary whose entries are declared in XAML and compiled at
 * build time.
 */
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FontResources : Xamarin.Forms.ResourceDictionary
    {
        public FontResources()
        {
            // Loads the XAML-declared entries into this dictionary.
            InitializeComponent();
        }
    }
}
