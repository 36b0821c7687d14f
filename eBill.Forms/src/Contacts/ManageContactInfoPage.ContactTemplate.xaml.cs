/*
 * Builds the contact list's row template in code. The constructor sets a DataTemplate whose
 * factory creates a new two-column grid for each item. The left cell is a tappable details stack
 * showing the name, the primary flag and type, the delivery address, the phones and the email. The
 * right cell is an edit icon label, with a divider under both. The stack and the label both send
 * EditContactCommand from the enclosing view model, with the contact as parameter, and resources
 * are looked up on the page before the application.
 */
using System;
using eBill.ViewModels.Contacts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IS.Redux;
using eBill.Forms.BasePages;
using IS.Widgets.Converters;
using Xamarin.CommunityToolkit.Effects;

namespace eBill.Forms.Contacts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageContactInfoPage : BasePage
	{
        public ManageContactInfoPage()
		{
            InitializeComponent();
            // ContactsView exists only after InitializeComponent, so the template can't be set any
            // earlier.
            ContactsView.ItemTemplate = CreateContactTemplate();
		}

		private DataTemplate CreateContactTemplate()
		{
			// The factory runs once per realized item, so each row gets its own controls and
			// converter instances.
			return new DataTemplate(LoadContactTemplate);
		}

		private object LoadContactTemplate()
		{
			var tabbedMargin = new Thickness(10d, 0d, 0d, 0d);

			var details = new StackLayout { Spacing = 0d };
			details.Resources.Add("TabbedMargin", tabbedMargin);
			// These casts need the resources to hold an int and doubles, and a missing key fails
			// in FindResource.
			TouchEffect.SetAnimationDuration(details, (int)FindResource("TouchAnimationDuration"));
			TouchEffect.SetAnimationEasing(details, Easing.CubicInOut);
			details.SetBinding(TouchEffect.CommandProperty, CreateEditContactCommandBinding());
			// "." passes the whole contact item to the command.
			details.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
			TouchEffect.SetPressedOpacity(details, (double)FindResource("TouchAnimationOpacity"));
			TouchEffect.SetPressedScale(details, (double)FindResource("TouchAnimationPressedScale"));

			var nameLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = (double)FindResource("LargeFontSize")
			};
			nameLabel.SetBinding(Label.TextProperty, "Name");
			details.Children.Add(nameLabel);

			var typeRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0d };

			// With IsPrimary true and ContactType "Billing", the three labels give "(Primary," + "
			// " + "Billing)" = "(Primary, Billing)". With it false, the spacer is hidden and the
			// row reads "(Billing)".
			var primaryLabel = new Label { FontAttributes = FontAttributes.Bold };
			primaryLabel.SetBinding(Label.TextProperty, "IsPrimary",
				converter: new BooleanToStringConverter { TrueString = "(Primary,", FalseString = "(" });
			typeRow.Children.Add(primaryLabel);

			var spacerLabel = new Label { FontAttributes = FontAttributes.Bold, Text = " " };
			spacerLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPrimary");
			typeRow.Children.Add(spacerLabel);

			var contactTypeLabel = new Label { FontAttributes = FontAttributes.Bold };
			contactTypeLabel.SetBinding(Label.TextProperty, "ContactType", stringFormat: "{0})");
			typeRow.Children.Add(contactTypeLabel);

			details.Children.Add(typeRow);

			var addressLine1Label = new Label { Margin = tabbedMargin };
			addressLine1Label.SetBinding(Label.TextProperty, "DeliveryAddress.AddressLine1");
			details.Children.Add(addressLine1Label);

			var addressLine2Label = new Label { Margin = tabbedMargin };
			// The second address line is hidden when its value is empty.
			addressLine2Label.SetBinding(VisualElement.IsVisibleProperty, "DeliveryAddress.AddressLine2",
				converter: new StringToBooleanConverter { EmptyValue = false });
			addressLine2Label.SetBinding(Label.TextProperty, "DeliveryAddress.AddressLine2");
			details.Children.Add(addressLine2Label);

			var citySpan = new Span();
			citySpan.SetBinding(Span.TextProperty, "DeliveryAddress.City");
			var stateSpan = new Span();
			stateSpan.SetBinding(Span.TextProperty, "DeliveryAddress.StateAbbreviation");
			var postalCodeSpan = new Span();
			postalCodeSpan.SetBinding(Span.TextProperty, "DeliveryAddress.PostalCode");

			// The spans build one line from city, literal ", ", state, literal " " and postal
			// code.
			var cityLabel = new Label { Margin = tabbedMargin };
			var cityText = new FormattedString();
			cityText.Spans.Add(citySpan);
			cityText.Spans.Add(new Span { Text = ", " });
			cityText.Spans.Add(stateSpan);
			cityText.Spans.Add(new Span { Text = " " });
			cityText.Spans.Add(postalCodeSpan);
			cityLabel.FormattedText = cityText;
			details.Children.Add(cityLabel);

			details.Children.Add(CreatePhoneLabel(tabbedMargin, "PrimaryPhoneType", "PrimaryPhone.Phone"));
			details.Children.Add(CreatePhoneLabel(tabbedMargin, "SecondaryPhoneType", "SecondaryPhone.Phone"));

			var emailLabel = new Label { Margin = tabbedMargin };
			// FallbackValue supplies False for visibility when the EmailAddress path can't be
			// resolved.
			emailLabel.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("EmailAddress", converter: new StringToBooleanConverter { EmptyValue = false }) { FallbackValue = "False" });
			emailLabel.SetBinding(Label.TextProperty, "EmailAddress");
			details.Children.Add(emailLabel);

			var editLabel = new Label();
			// The edit label sits in column 1 and spans both rows. The divider fills row 1 across
			// both columns, and details falls into the default row 0, column 0.
			Grid.SetRow(editLabel, 0);
			Grid.SetRowSpan(editLabel, 2);
			Grid.SetColumn(editLabel, 1);
			editLabel.SetBinding(TouchEffect.CommandProperty, CreateEditContactCommandBinding());
			editLabel.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
			editLabel.SetDynamicResource(VisualElement.BackgroundColorProperty, "SecondaryColor");
			editLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEditable");
			editLabel.Style = (Style)FindResource("LabelButtonStyle");
			editLabel.Text = (string)FindResource("fas-Edit");
			editLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryContrastColor");

			var divider = new BoxView { HeightRequest = 2d };
			Grid.SetRow(divider, 1);
			Grid.SetColumnSpan(divider, 2);
			// The divider color follows the app's light or dark theme.
			divider.SetOnAppTheme<object>(BoxView.ColorProperty, FindResource("DividerColor"), FindResource("DarkDividerColor"));

			var grid = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Auto }
				}
			};
			grid.Children.Add(details);
			grid.Children.Add(editLabel);
			grid.Children.Add(divider);
			return grid;
		}

		private static Label CreatePhoneLabel(Thickness margin, string phoneTypePath, string phonePath)
		{
			var phoneLabel = new Label { Margin = margin };
			// The label shows only when the phone value is non-empty, so a contact without a
			// secondary phone gets no empty line.
			phoneLabel.SetBinding(VisualElement.IsVisibleProperty,
				new Binding(phonePath, converter: new StringToBooleanConverter { EmptyValue = false }) { FallbackValue = "False" });
			// The text is "{type}: {number}", where the number goes through PhoneNumberConverter
			// and the type is shown as bound.
			phoneLabel.SetBinding(Label.TextProperty, new MultiBinding
			{
				StringFormat = "{0}: {1}",
				Bindings =
				{
					new Binding(phoneTypePath),
					new Binding(phonePath, converter: new Converters.PhoneNumberConverter())
				}
			});
			return phoneLabel;
		}

		private static Binding CreateEditContactCommandBinding()
		{
			// The row's BindingContext is the contact, so the command is found by walking up to
			// the first ancestor whose BindingContext is a ManageContactInfoViewModel.
			return new Binding("EditContactCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ManageContactInfoViewModel)));
		}

		private object FindResource(string key)
		{
			// Page resources take priority. Otherwise the application dictionary's indexer is
			// used, and it throws if the key is absent there too.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
    }
}
