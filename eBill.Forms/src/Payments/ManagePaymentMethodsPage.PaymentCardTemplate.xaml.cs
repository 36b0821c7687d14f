/*
 * Builds, in code, the display template for one saved payment method: a themed frame around a grid
 * of three columns and two rows. The grid shows the masked card number, a type image spanning both
 * rows, delete and edit labels, and an expiration line. The grid takes its binding context from
 * the nearest ancestor PaymentWrapper context. The delete and edit commands come from the nearest
 * ManagePaymentMethodsViewModel ancestor, and each is passed the card itself. Every style, size,
 * column index and color is looked up through FindResource, which searches parentValues before
 * falling back to application resources.
 */
#pragma warning disable
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using eBill.Forms.Converters;
using eBill.ViewModels.Payments;

namespace eBill.Forms.Payments
{
	public partial class ManagePaymentMethodsPage : eBill.Forms.BasePages.BasePage
	{
		private sealed partial class PaymentCardTemplate
		{
			internal object LoadDataTemplate()
			{
				var frame = new Frame();
				// SetOnAppTheme applies the first value under the light theme and the second under
				// the dark theme.
				frame.SetOnAppTheme<object>(VisualElement.BackgroundColorProperty, FindResource("FramedContentColor"), FindResource("DarkFramedContentColor"));
				frame.SetOnAppTheme<object>(Frame.BorderColorProperty, FindResource("DividerColor"), FindResource("DarkDividerColor"));
				frame.CornerRadius = 4f;
				frame.Style = (Style)FindResource("BubbleFrame");

				var grid = new Grid
				{
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					},
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					}
				};
				// Binding "." to an ancestor source sets the grid's context to the nearest
				// ancestor binding context of type PaymentWrapper, so the relative paths below
				// resolve against that object.
				grid.SetBinding(BindableObject.BindingContextProperty, new Binding(".", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PaymentWrapper))));

				var accountNumberLabel = new Label();
				Grid.SetRow(accountNumberLabel, 0);
				// Column indexes are resources cast with (int), so each of these keys must hold a
				// boxed int or the cast throws.
				Grid.SetColumn(accountNumberLabel, (int)FindResource("AccountNumberColumn"));
				accountNumberLabel.FontSize = (double)FindResource("MediumFontSize");
				// For example, a LastFour of "1234" displays as "**** **** **** 1234".
				accountNumberLabel.SetBinding(Label.TextProperty, new Binding("LastFour", stringFormat: "**** **** **** {0}"));
				grid.Children.Add(accountNumberLabel);

				var typeImage = new Image();
				Grid.SetRow(typeImage, 0);
				// Spanning both rows keeps the image beside both the number line and the
				// expiration line.
				Grid.SetRowSpan(typeImage, 2);
				Grid.SetColumn(typeImage, (int)FindResource("AccountTypeImageColumn"));
				typeImage.SetBinding(Image.SourceProperty, new Binding("Type", converter: new PaymentTypeToImage()));
				grid.Children.Add(typeImage);

				var deleteLabel = new Label();
				Grid.SetRow(deleteLabel, 0);
				Grid.SetColumn(deleteLabel, (int)FindResource("ButtonColumn"));
				deleteLabel.SetBinding(TouchEffect.CommandProperty, new Binding("RemovePaymentMethodCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ManagePaymentMethodsViewModel))));
				// "." passes the grid's own context, the card, as the command parameter, so the
				// command knows which method to act on.
				deleteLabel.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
				deleteLabel.Style = (Style)FindResource("DeleteLabelStyle");
				grid.Children.Add(deleteLabel);

				var editLabel = new Label();
				Grid.SetRow(editLabel, 1);
				Grid.SetColumn(editLabel, (int)FindResource("ButtonColumn"));
				editLabel.SetBinding(TouchEffect.CommandProperty, new Binding("UpdatePaymentMethodCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ManagePaymentMethodsViewModel))));
				editLabel.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
				editLabel.Style = (Style)FindResource("LabelButtonStyle");
				editLabel.SetDynamicResource(Label.TextProperty, "fas-Edit");
				// Edit is visible only when AllTrueMultiConverter reports both inputs true: the
				// card's CanUpdate and the page view model's AllowCreditCardUpdates.Value.
				editLabel.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
				{
					Converter = new AllTrueMultiConverter(),
					Bindings =
					{
						new Binding("CanUpdate"),
						new Binding("AllowCreditCardUpdates.Value", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ManagePaymentMethodsViewModel)))
					}
				});
				grid.Children.Add(editLabel);

				var expirationLabel = new Label();
				Grid.SetRow(expirationLabel, 1);
				Grid.SetColumn(expirationLabel, (int)FindResource("AccountNumberColumn"));
				expirationLabel.FontSize = (double)FindResource("SmallFontSize");
				expirationLabel.SetBinding(Label.TextProperty, new Binding("ExpirationDate", converter: new ExpirationDateConverter()));
				expirationLabel.SetOnAppTheme<object>(Label.TextColorProperty, FindResource("WeakTextColor"), FindResource("DarkWeakTextColor"));

				// NullToBooleanConverter with NullValue true makes this trigger fire for a null
				// ExpirationDate, and the text then shows Institution instead of a date.
				var noExpirationTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("ExpirationDate", converter: new IS.Widgets.Converters.NullToBooleanConverter { NullValue = true }),
					Value = "True"
				};
				noExpirationTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("Institution") });
				expirationLabel.Triggers.Add(noExpirationTrigger);

				var expiredTrigger = new DataTrigger(typeof(Label))
				{
					Binding = new Binding("ExpirationDate", converter: new DateToExpiredConverter()),
					Value = "True"
				};
				// When DateToExpiredConverter reports the date as expired, the text color switches
				// to the DangerColor resource.
				expiredTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DangerColor") });
				expirationLabel.Triggers.Add(expiredTrigger);
				grid.Children.Add(expirationLabel);

				frame.Content = grid;
				return frame;
			}

			private object FindResource(string key)
			{
				// Searches parentValues in order, and the first element whose own Resources holds
				// the key wins, so earlier entries shadow later ones and the application.
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}
				// If no element has the key, the application dictionary's indexer is used, and it
				// throws KeyNotFoundException for a missing key.
				return Application.Current.Resources[key];
			}
		}
	}
}
