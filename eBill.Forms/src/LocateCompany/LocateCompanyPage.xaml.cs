/*
 * Code-behind for a company list page that loads its XAML layout, blanks the back-button title,
 * and clears the list's selection after each pick so the same company can be chosen again.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.LocateCompany;
using IS.Redux.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.LocateCompany
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocateCompanyPage : BasePage
    {
        public LocateCompanyPage()
        {
            InitializeComponent();

            // An empty string makes the back button on pages pushed from here show no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
        }

        void CompanySelected(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection lets the same item be tapped again.
            CompanyCollectionView.SelectedItem = null;
        }
    }
}
