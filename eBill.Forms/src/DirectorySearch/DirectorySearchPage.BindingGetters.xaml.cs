/*
 * Static accessors read the view model and its directory listings off a possibly null
 * DirectorySearchViewModel, yielding null rather than throwing when either is absent; a small
 * nested class pairs an object array with the owning page.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using RaltaTix.Functional;
using IS.Xaml;
using IS.Xaml.Events;
using IS.Xaml.Animation;
using Reactive.Bindings;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.Models;
using eBill.Models.AppState.DirectorySearch;
using eBill.Forms.BasePages;
using eBill.ViewModels.DirectorySearch;
using static RaltaTix.Functional.Operators;
using eBill.Forms.Controls.Cards;
using IS.Xaml.Animation.UpDownTransition;
using eBill.Forms.Assets;
using eBill.Forms.BarcodeScanningKeyboard;
using eBill.Forms.BarcodeScanningKeyboard.DialogBased;
using Rg.Plugins.Popup.Extensions;

namespace eBill.Forms.DirectorySearch
{
    [XamlFilePath("DirectorySearch\\DirectorySearchPage.xaml")]
    public partial class DirectorySearchPage : BasePage
    {
        /// <summary>
        /// The flag separates "no listings" from a real value: a null view model or null
        /// DirectoryListings gives (null, false), otherwise the listings' Value is paired with
        /// true.
        /// </summary>
        private static (Lst<DirectoryListing> value, bool stateSet) GetListingsValue(DirectorySearchViewModel? vm) 
            => vm?.DirectoryListings is { } l ? (l.Value, true) : (null!, false);

        private static object? GetViewModel(DirectorySearchViewModel? vm) => vm;

        private static object? GetDirectoryListings(DirectorySearchViewModel? vm) => vm?.DirectoryListings;

        /// <summary>
        /// Holds only data, an object array and a reference to the page, with no logic of its own
        /// here.
        /// </summary>
        private sealed class BindingClosure
        {
            internal object[] parentValues;
            internal DirectorySearchPage root;
        }
    }
}
