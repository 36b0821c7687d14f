/*
 * Gives the page a parameterless constructor that only builds its XAML view, so the non-nullable
 * fields stay unassigned and the nullable warning is suppressed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.DirectorySearch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectorySearchPage : BasePages.BasePage
    {
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
        public DirectorySearchPage()
#pragma warning restore CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
        {
            // Loads the compiled XAML; controls named in the markup stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
