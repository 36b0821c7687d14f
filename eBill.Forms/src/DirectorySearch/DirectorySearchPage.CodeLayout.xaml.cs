/*
 * Builds the directory search page in code: collapsible search fields above results that switch
 * between a busy indicator and a listings list, all bound by path to the binding context.
 */
using eBill.Forms.BasePages;
using IS.AnimationUtilities.Effects;
using IS.Widgets.Extensions;
using IS.Widgets.Utilities.Validation;
using IS.Widgets.Views;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.DirectorySearch {
	public partial class DirectorySearchPage : BasePage {

		/// <summary>
		/// Checks the page's own resources first, then falls back to the application's resources,
		/// which throw if the key is missing there too.
		/// </summary>
		private object FindResource(string key) =>
			Resources != null && Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

		/// <summary>
		/// The search button and filter bar share one column, and the toggle shows only one of them
		/// at a time.
		/// </summary>
		private void InitializeComponent() {
			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("ThisDirectorySearchPage", this);
			if (StyleId == null) {
				StyleId = "ThisDirectorySearchPage";
			}
			ThisDirectorySearchPage = this;

			Title = "Directory";
			Padding = (Thickness)FindResource("PagePadding");

			var rootGrid = new Grid { RowSpacing = 0d };
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

			var scrollView = new ScrollView();
			var fieldsGrid = new Grid { RowSpacing = 0d };
			for (var row = 0; row < 5; row++) {
				fieldsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}

			// Last or business name
			var lastNameLayout = new SfTextInputLayout { Hint = "Last/Business Name" };
			Grid.SetRow(lastNameLayout, 0);
			lastNameLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowingSearchFieldsToggle.Toggled.Value");
			var lastNameEntry = new Entry { ReturnType = ReturnType.Search };
			lastNameEntry.SetBinding(Entry.ReturnCommandProperty, "SearchCommand");
			lastNameEntry.SetBinding(Entry.TextProperty, "LastOrBusinessName.Value");
			lastNameLayout.InputView = lastNameEntry;
			fieldsGrid.Children.Add(lastNameLayout);

			// First name
			var firstNameLayout = new SfTextInputLayout { Hint = "First Name" };
			Grid.SetRow(firstNameLayout, 1);
			firstNameLayout.SetBinding(VisualElement.IsVisibleProperty, "IsFirstNameVisible.Value");
			var firstNameEntry = new Entry { ReturnType = ReturnType.Search };
			firstNameEntry.SetBinding(Entry.ReturnCommandProperty, "SearchCommand");
			firstNameEntry.SetBinding(Entry.TextProperty, "FirstName.Value");
			firstNameLayout.InputView = firstNameEntry;
			fieldsGrid.Children.Add(firstNameLayout);

			// Category
			var categoryLayout = new SfTextInputLayout { Hint = "Category" };
			Grid.SetRow(categoryLayout, 2);
			categoryLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowingSearchFieldsToggle.Toggled.Value");
			var categoryComboBox = new SfComboBox { DisplayMemberPath = "FormattedType" };
			categoryComboBox.SetBinding(SfComboBox.DataSourceProperty, "Category.Source.Value");
			categoryComboBox.SetBinding(SfComboBox.SelectedItemProperty, "Category.SelectedItem.Value");
			categoryLayout.InputView = categoryComboBox;
			fieldsGrid.Children.Add(categoryLayout);

			// City
			var cityContent = new SwitchableContentView();
			Grid.SetRow(cityContent, 3);
			cityContent.SetBinding(SwitchableContentView.ContentSwitchProperty, "IsLoadingCities.Value");
			cityContent.SetBinding(VisualElement.IsVisibleProperty, "ShowingSearchFieldsToggle.Toggled.Value");
			var loadingCitiesIndicator = new SfBusyIndicator { Title = "Loading Cities..." };
			loadingCitiesIndicator.SetBinding(VisualElement.IsEnabledProperty, "IsLoadingCities.Value");
			cityContent.SetValue(SwitchableContentView.TrueContentProperty, loadingCitiesIndicator);
			var cityLayout = new SfTextInputLayout { Hint = "City" };
			var cityComboBox = new SfComboBox();
			cityComboBox.SetBinding(SfComboBox.DataSourceProperty, "Cities.Source.Value");
			cityComboBox.SetBinding(SfComboBox.SelectedItemProperty, "Cities.SelectedItem.Value");
			cityComboBox.Style = (Style)FindResource("SearchableComboBox");
			cityLayout.InputView = cityComboBox;
			cityContent.SetValue(SwitchableContentView.FalseContentProperty, cityLayout);
			fieldsGrid.Children.Add(cityContent);

			// Search, filter and toggle
			var validationView = new ValidationView();
			Grid.SetRow(validationView, 4);
			var canSearchValidation = new ReactiveValidationContext();
			var canSearchBinding = ((IMarkupExtension<BindingBase>)new ReactiveErrorContextBindingExtension { Path = "CanSearch" }).ProvideValue(null);
			canSearchValidation.SetBinding(ValidationContext.ErrorContextProperty, canSearchBinding);
			validationView.Validations.Add(canSearchValidation);

			var actionsGrid = new Grid { Margin = new Thickness(0d, 10d, 0d, 0d) };
			actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var searchButton = new Button { Text = "Search" };
			Grid.SetColumn(searchButton, 0);
			searchButton.SetBinding(Button.CommandProperty, "SearchCommand");
			searchButton.SetBinding(VisualElement.IsVisibleProperty, "ShowingSearchFieldsToggle.Toggled.Value");
			actionsGrid.Children.Add(searchButton);

			var filterBar = new ExtendedSearchBar { Placeholder = "Filter..." };
			Grid.SetColumn(filterBar, 0);
			filterBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowingSearchFieldsToggle.Toggled.Value", converter: (IValueConverter)FindResource("NegateBool")));
			filterBar.SetBinding(SearchBar.TextProperty, "SearchText.Value");
			actionsGrid.Children.Add(filterBar);

			var toggleLabel = new Label();
			Grid.SetColumn(toggleLabel, 1);
			toggleLabel.SetValue(AnimationViewEffects.HasTapFeedbackProperty, true);
			toggleLabel.SetValue(TapFeedbackEffect.AnimationProperty, default(FeedbackAnimationType));
			toggleLabel.SetBinding(TapFeedbackEffect.CommandProperty, "ShowingSearchFieldsToggle.ToggleCommand");
			toggleLabel.FontFamily = (string)FindResource("fa-solid");
			toggleLabel.FontSize = (double)FindResource("LargeFontSize");
			toggleLabel.HorizontalTextAlignment = TextAlignment.End;
			toggleLabel.Text = (string)FindResource("fas-ChevronCircleUp");
			toggleLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
			toggleLabel.VerticalTextAlignment = TextAlignment.Center;
			var collapsedTrigger = new DataTrigger(typeof(Label)) {
				Binding = new Binding("ShowingSearchFieldsToggle.Toggled.Value"),
				Value = "False"
			};
			collapsedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = FindResource("fas-ChevronCircleDown") });
			toggleLabel.Triggers.Add(collapsedTrigger);
			actionsGrid.Children.Add(toggleLabel);

			validationView.SetValue(ValidationView.ContentProperty, actionsGrid);
			fieldsGrid.Children.Add(validationView);

			scrollView.Content = fieldsGrid;
			rootGrid.Children.Add(scrollView);

			// Results
			var resultsContent = new SwitchableContentView();
			Grid.SetRow(resultsContent, 1);
			resultsContent.SetBinding(SwitchableContentView.ContentSwitchProperty, "IsSearching.Value");
			var searchingIndicator = new SfBusyIndicator {
				Title = "Searching...",
				VerticalOptions = LayoutOptions.Start
			};
			searchingIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "IsSearching.Value");
			resultsContent.SetValue(SwitchableContentView.TrueContentProperty, searchingIndicator);

			var listingsView = new CollectionView { SelectionMode = SelectionMode.None };
			listingsView.SetBinding(ItemsView.ItemsSourceProperty, "DirectoryListings.Value");
			var listingTemplate = new ListingItemTemplate {
				root = this
			};
			var itemTemplate = new DataTemplate(listingTemplate.LoadDataTemplate);
			listingTemplate.parentValues = new object[] { itemTemplate, listingsView, resultsContent, rootGrid, this };
			listingsView.ItemTemplate = itemTemplate;
			listingsView.EmptyView = new Label {
				Margin = new Thickness(10d),
				HorizontalTextAlignment = TextAlignment.Center,
				Text = "No results. Please broaden your search criteria and try again."
			};
			resultsContent.SetValue(SwitchableContentView.FalseContentProperty, listingsView);
			rootGrid.Children.Add(resultsContent);

			Content = rootGrid;
		}
	}
}
