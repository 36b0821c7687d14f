/*
 * Builds a resource dictionary whose entries are declared in the paired XAML and loaded by the
 * constructor.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IS.Widgets.Converters;

using eBill.Forms.Converters;

namespace eBill.Forms.Resources
{
    public partial class ConverterResources : ResourceDictionary
    {
        public ConverterResources()
        {
            // Without this call none of the XAML entries are added.
            InitializeComponent();
        }
    }
}
