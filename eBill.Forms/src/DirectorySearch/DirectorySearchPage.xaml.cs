/*
 * Xamarin.Forms page built on BasePage whose code-behind only loads the layout declared in XAML.
 */
using System.Reactive.Linq;
using eBill.Forms.BasePages;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.DirectorySearch
{
    [XamlFilePath("DirectorySearch\\DirectorySearchPage.xaml")]
    public partial class DirectorySearchPage : BasePage
    {
        public DirectorySearchPage()
        {
            // Named elements from the XAML stay null until this runs.
            InitializeComponent();
        }
    }
}
