/*
 * Builds the directory search page around an injected view model, hands it to the base page, then
 * shows the content busy indicator as the root's header title.
 */
using eBill.Forms.BasePages;
using eBill.Forms.Components;
using eBill.Models;
using eBill.ViewModels.DirectorySearch;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.DirectorySearch;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DirectorySearchPage : BasePage
{
	public DirectorySearchPage(DirectorySearchVM ivm) : base(ivm)
    {
        InitializeComponent();

        // Must follow InitializeComponent, which creates the XAML-named Root and
        // ContentBusyIndicator fields.
        Root.HeaderTitleElement = ContentBusyIndicator;
    }
}
