/*
 * Builds the directory search screen state from the Redux store: loading flags and listings are
 * projected from DirectorySearchState, while the name fields and the category and city pickers are
 * local reactive properties. Listings coming from the store have their sublistings ordered and are
 * then filtered on the client against SearchText. The search command gathers the picker and text
 * values into a SearchDirectory message and is gated by CanSearch; the dial and map commands
 * forward a string as their own messages. Every subscription is added to Disposables so it ends
 * with the view model.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using eBill.Models;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.DirectorySearch
{
	public class DirectorySearchViewModel : BaseReduxVM
	{
		//Text Boxes
		public IReactiveProperty<string> LastOrBusinessName { get; }
		public IReactiveProperty<string> FirstName { get; }

		//Pickers
		public PickerProperty<ListingTypeWrapper> Category { get; }
		public PickerProperty<CityState> Cities { get; }

		//Buttons
		public IReadOnlyReactiveProperty<bool> CanSearch { get; }

		//Labels
		public IReadOnlyReactiveProperty<bool> IsFirstNameVisible { get; }

		public IReadOnlyReactiveProperty<Lst<DirectoryListing>> DirectoryListings { get; }
		public IReadOnlyReactiveProperty<bool> IsSearching { get; }
		public IReadOnlyReactiveProperty<bool> IsLoadingCities { get; }
		public ToggleProperty ShowingSearchFieldsToggle { get; }
		public ReactiveProperty<string> SearchText { get; }

		public ReactiveCommand SearchCommand { get; }
		public ReactiveCommand<string> DialNumberCommand { get; }
		public ReactiveCommand<string> OpenAddressCommand { get; }

		public DirectorySearchViewModel(IStore<AppState> store) : base(store, CustomMessageLocation.DirectorySearch)
		{
			IsLoadingCities = Store
				.Project(i => i.DirectorySearchState.LoadingCities)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);
			
			IsSearching = Store
				.Project(i => i.DirectorySearchState.IsSearching)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// For client side filtering
			SearchText = new ReactiveProperty<string>().AddTo(Disposables);
			// On each store update, every listing's SubListings is reordered by DisplayIndex and
			// the sorted list is assigned back onto that same listing object before the filter
			// step sees it.
			DirectoryListings = Store
				.Project(i => i.DirectorySearchState.DirectoryListings)
				.Select(directoryListings =>
				{
					//sort the sublistings within the DirectoryListings
					var listings = directoryListings.ToList();
					foreach (var listing in listings)
					{
						listing.SubListings = listing.SubListings
							.OrderBy(subListing => subListing.DisplayIndex)
							.ToList();
					}

					return listings.Freeze();
				})
				.CombineLatest(SearchText,
					(directoryListings, searchText) =>
						directoryListings.Where(listing =>
								(listing.Name + " " + listing.Address + " " + listing.Phone).IndexOf(searchText ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
							listing.SubListings.Any(subListing =>
								(subListing.Name + " " + subListing.Address + " " + subListing.Phone).IndexOf(searchText ?? string.Empty, StringComparison.CurrentCultureIgnoreCase) >= 0))
							.Freeze())
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// For toggling visibility of search fields
			ShowingSearchFieldsToggle = new ToggleProperty(Observable.Return(true), Observable.Return(true))
				.AddTo(Disposables);

			//textboxes
			LastOrBusinessName = new ReactiveProperty<string>().AddTo(Disposables);
			FirstName = new ReactiveProperty<string>().AddTo(Disposables);
			Category = PickerProperty.From(Observable.Return(GetCategorySource())).AddTo(Disposables);
			// GetCategorySource puts All first, so this starts the picker on All.
			Category.SelectedItem.Value = Category.Source.Value.FirstOrDefault();

			// First name is visible only while the toggle reports true and the category is All or
			// People.
			IsFirstNameVisible = Category
				.SelectedItem
				.CombineLatest(ShowingSearchFieldsToggle.Toggled,
					(category, showingSearchFieldsToggle) => showingSearchFieldsToggle &&
											(category.ListingType == ListingTypes.All || category.ListingType == ListingTypes.People))
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// Cities are sorted by name and an All Cities entry is prepended, which is then
			// selected as the default.
			Cities = PickerProperty.From(
					Store.Project(i => i.DirectorySearchState.Cities.OrderBy(state => state.City).Freeze())
						.Select(i => i.Insert(0, new CityState { City = AllCities })))
				.AddTo(Disposables);
			Cities.SelectedItem.Value = Cities.Source.Value.FirstOrDefault(i => i.City == AllCities);

			// Search needs at least two characters that are not all whitespace. The validation
			// stream gives the matching text: null or empty asks for a name, and "A" gives the
			// two-letter message.
			CanSearch = LastOrBusinessName
				.Select(i => !string.IsNullOrWhiteSpace(i) && i.Length > 1)
				.ToReactiveProperty()
				.SetValidateNotifyError(_ => LastOrBusinessName
					.Select(i =>
					{
						if (string.IsNullOrEmpty(i))
						{
							return "Please enter a Last/Business Name";
						}

						if (i.Length >= 2)
						{
							return null;
						}

						return "2 letters required in Last/Business Name";
					}))
				.AddTo(Disposables);

			// Runs the toggle command before building the message. First name is sent empty for
			// Business or Government, and the All Cities choice is sent as a null city.
			SearchCommand = this.CreateCommand(() =>
			{
				ShowingSearchFieldsToggle.ToggleCommand.Execute();
				return new SearchDirectory.Msg(
					Category.SelectedItem.Value.ListingType,
					LastOrBusinessName.Value,
					Category.SelectedItem.Value.ListingType == ListingTypes.Business || Category.SelectedItem.Value.ListingType == ListingTypes.Government ? string.Empty : FirstName.Value,
					Cities.SelectedItem.Value.City == AllCities ? null : Cities.SelectedItem.Value.City);
			}, CanSearch);

			DialNumberCommand = this.CreateCommand<AppState, string>(number => new DialNumber.Msg(number));
			OpenAddressCommand = this.CreateCommand<AppState, string>(address => new LaunchMap.Msg(address));
		}

		private const string AllCities = "All Cities";

		/// <summary>
		/// Wraps each distinct ListingTypes value, then moves All to index 0 so the picker lists it
		/// first.
		/// </summary>
		private static Lst<ListingTypeWrapper> GetCategorySource()
		{
			var listings = Enum.GetValues(typeof(ListingTypes)).Cast<ListingTypes>().Distinct().Select(i => new ListingTypeWrapper(i)).ToList();
			var allCategoryIndex = listings.FindIndex(i => i.ListingType == ListingTypes.All);
			var all = listings[allCategoryIndex];
			listings.RemoveAt(allCategoryIndex);
			listings.Insert(0, all);

			return listings.Freeze();
		}
	}
}
