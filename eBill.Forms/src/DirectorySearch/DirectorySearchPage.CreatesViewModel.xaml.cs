/*
 * Loads the directory search page's XAML, creates its view model with this page's navigation and
 * sets that view model as the binding context; any exception during construction is logged instead
 * of thrown.
 */
using System;
using System.Reactive.Disposables;
using eBill.Forms.BasePages;
using eBill.Forms.DirectorySearch.Base;
using eBill.ViewModels.DirectorySearch;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.DirectorySearch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DirectorySearchPage : BasePage
    {
        public DirectorySearchPage()
        {
            // If loading the XAML or building the view model throws, the page is still
            // constructed, but no binding context is set.
            try
            {
                InitializeComponent();

                var viewmodel = new DirectorySearchPageViewModel(Navigation);

                this.BindingContext = viewmodel;
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, e.Message);
                Serilog.Log.Error(e.StackTrace);
            }
        }
    }
}
