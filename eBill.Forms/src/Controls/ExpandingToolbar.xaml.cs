/*
 * A custom toolbar shows a label and chevron and, when tapped, animates a scrollable list of
 * account radio buttons open or shut. Once a binding context is set, changes to the view model's
 * selected account or account list rebuild the rows. Checking a row passes that account to the
 * view model and collapses the list. Each radio button is drawn by a code-built control template:
 * a white ring, a dot that appears when checked, and the label. The rows are found again by
 * assuming each child of AccountCollection is a Grid whose first child is a RadioButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using eBill.ViewModels.Initialization;
using Reactive.Bindings.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpandingToolbar : RelativeLayout
	{
		public ExpandingToolbar()
		{
			InitializeComponent();
			GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnToolbarTapped) });
			// Centers the 30-unit chevron on the label's vertical midpoint, for example a 40-tall
			// label gives a Y of 20 - 15 = 5; before the label is measured it stays at 0.
			var _yc = Constraint.RelativeToView(ToolbarLabel, (layout, view) => view.Height > 0 ? (view.Height / 2) - 15 : 0);
			// The label takes its natural width but leaves 75 units for the chevron and margin, so
			// in a 300-wide toolbar it is capped at 225.
			SetWidthConstraint(ToolbarLabel, Constraint.RelativeToParent(parent => Math.Min(parent.Width - 75, ToolbarLabel.Measure(double.PositiveInfinity, double.PositiveInfinity).Request.Width)));
			SetWidthConstraint(Chevron, Constraint.Constant(30));
			SetHeightConstraint(Chevron, Constraint.Constant(30));
			SetYConstraint(Chevron, _yc);
			// Places the chevron right after the label's right edge, or at 0 until the label has a
			// width.
			SetXConstraint(Chevron, Constraint.RelativeToView(ToolbarLabel, (_, view) => view.Width > 0 ? view.X + view.Width : 0));

			SetWidthConstraint(CollectionScroller, Constraint.RelativeToParent(parent => parent.Width));
			// The list starts collapsed; OnToolbarTapped treats a height request below 1 as
			// collapsed and opens it from there.
			CollectionScroller.IsVisible = false;
			CollectionScroller.HeightRequest = 0;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext is not null)
			{
				// Either the selection or the account list changing rebuilds the radio buttons.
				// CombineLatest waits until both have produced a value. The subscription is
				// disposed with the view model, not with this control. The store publishes on
				// whichever thread dispatched, so the rows are dropped on the main thread, never
				// while it is adding rows.
				ViewModel.SelectedAccount
				.CombineLatest(
					ViewModel.Accounts,
					(a, _) => a)
				.ObserveOnUIDispatcher()
				.Subscribe(_ =>
				{
					RecreateRadioGroup();
				})
				.AddTo(ViewModel.Disposables);
			}
		}

		private void RecreateRadioGroup()
		{
			// Handlers are detached before the rows are dropped so old buttons no longer call into
			// the view model.
			foreach (var _rb in FindRadioButtons())
			{
				_rb.CheckedChanged -= OnRadioButtonChanged;
			}

			AccountCollection.Children.Clear();
			// With no accounts the rows stay empty and no rebuild is queued.
			if (ViewModel?.Accounts?.Value.Count > 0)
			{
				// The rows are built in a later turn of the main thread. Each queued rebuild clears the rows again, so rebuilds queued
				// together leave one set of rows.
				Device.BeginInvokeOnMainThread(() =>
				{
					AccountCollection.Children.Clear();
					foreach (var _account in ViewModel.Accounts.Value)
					{
						var _grid = new Grid { HeightRequest = 40 };

						var _radioButton = new RadioButton
						{
							VerticalOptions = LayoutOptions.CenterAndExpand,
							BindingContext = _account,
							Content = new Label { Text = _account.AccountName, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.White, LineBreakMode = LineBreakMode.MiddleTruncation },
							ControlTemplate = new ControlTemplate(BuildDefaultTemplate),
							IsChecked = _account == ViewModel.SelectedAccount.Value
						};


						// The handler is attached after IsChecked is set in the initializer, so
						// the initial check does not trigger a selection.
						_radioButton.CheckedChanged += OnRadioButtonChanged;

						_grid.Children.Add(_radioButton);
						AccountCollection.Children.Add(_grid);
					}
				});
			}
		}

		private void OnToolbarTapped()
		{
			// A height of 1 or more means the list is open or still opening, so the tap collapses
			// it.
			if (CollectionScroller.HeightRequest >= 1)
			{
				CollectionScroller.Animate("ShrinkCollection", d => CollectionScroller.HeightRequest = d, CollectionScroller.HeightRequest, 0, length: 250, finished: (d, b) =>
				{
					// Once shrunk, the list scrolls back to the top and is hidden so it reopens at
					// the first row.
					_ = CollectionScroller.ScrollToAsync(0, 0, false);
					CollectionScroller.IsVisible = false;
				});
			}
			else
			{
				// Each account takes 45 units minus 5 at the end, capped at 270: 3 accounts give
				// 130, while 7 would give 310 and are held to 270 with the rest reached by
				// scrolling.
				var _finalHeight = Math.Min(270, ViewModel.Accounts.Value.Count * 45 - 5);
				// Height is reset and the list made visible before the grow animation so it starts
				// from zero.
				CollectionScroller.HeightRequest = 0;
				CollectionScroller.IsVisible = true;
				CollectionScroller.Animate("GrowCollection", d => CollectionScroller.HeightRequest = d, 0, _finalHeight, length: 250);
			}
		}

		private MainFlyoutViewModel ViewModel => (MainFlyoutViewModel)BindingContext;

		private void OnRadioButtonChanged(object sender, CheckedChangedEventArgs e)
		{
			var _radioButton = (RadioButton)sender;
			// Unchecking fires this too; only the newly checked button acts.
			if (_radioButton.IsChecked)
			{
				// Checking the AddNewAccount row does not leave it checked: it is unchecked and
				// the currently selected account's row re-checked, each with the handler detached
				// so these changes do not re-enter this method.
				if (_radioButton.BindingContext == MainFlyoutViewModel.AddNewAccount)
				{
					_radioButton.CheckedChanged -= OnRadioButtonChanged;
					_radioButton.IsChecked = false;
					_radioButton.CheckedChanged += OnRadioButtonChanged;
					foreach (var _rb in FindRadioButtons())
					{
						if (_rb.BindingContext == ViewModel.SelectedAccount.Value)
						{
							_rb.CheckedChanged -= OnRadioButtonChanged;
							_rb.IsChecked = true;
							_rb.CheckedChanged += OnRadioButtonChanged;
							break;
						}
					}
				}

				// The checked row's context is still passed on, including the AddNewAccount value,
				// so the view model decides what happens next.
				ViewModel.SetAccount(_radioButton.BindingContext as Models.Account.AvailableAccount);
				// Calling the tap handler toggles the list; with it open this collapses it.
				OnToolbarTapped();
			}
		}

		/// <summary>
		/// Lazy: it reads AccountCollection when enumerated, and Cast throws if a child is not a
		/// Grid.
		/// </summary>
		private IEnumerable<RadioButton> FindRadioButtons()
		{
			foreach (var _grid in AccountCollection.Children.Cast<Grid>())
			{
				yield return _grid.Children.First() as RadioButton;
			}
		}

		/// <summary>
		/// Binds each given property to the same-named property of the RadioButton using the
		/// template, so setting it on the button reaches the template's root.
		/// </summary>
		private static void BindToTemplatedParent(BindableObject bindableObject, params BindableProperty[] properties)
		{
			foreach (var property in properties)
			{
				bindableObject.SetBinding(property, new Binding(property.PropertyName, source: RelativeBindingSource.TemplatedParent));
			}
		}

		private static View BuildDefaultTemplate()
		{
			var mainView = new Frame
			{
				BackgroundColor = Color.Transparent,
				HasShadow = false,
				Padding = 6,
			};

			BindToTemplatedParent(mainView,
				Frame.BorderColorProperty,
				View.HorizontalOptionsProperty,
				View.MarginProperty,
				VisualElement.OpacityProperty,
				VisualElement.RotationProperty,
				VisualElement.ScaleProperty,
				VisualElement.ScaleXProperty,
				VisualElement.ScaleYProperty,
				VisualElement.TranslationYProperty,
				VisualElement.TranslationXProperty,
				View.VerticalOptionsProperty);

			var innerGrid = new Grid
			{
				RowSpacing = 0,
				ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
				RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Auto } }
			};

			// The outer ring; InputTransparent lets taps pass through to the RadioButton.
			var button = new Xamarin.Forms.Shapes.Ellipse
			{
				Fill = Brush.Transparent,
				Aspect = Stretch.Uniform,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 21.0,
				WidthRequest = 21.0,
				StrokeThickness = 2.0,
				Stroke = new SolidColorBrush(Color.White),
				InputTransparent = true
			};

			// The inner dot, hidden at opacity 0 until the Checked state shows it.
			var checkedIndicator = new Xamarin.Forms.Shapes.Ellipse
			{
				Fill = new SolidColorBrush(Color.White),
				Aspect = Stretch.Uniform,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 11.0,
				WidthRequest = 11.0,
				Opacity = 0.0,
				InputTransparent = true
			};

			var contentPresenter = new ContentPresenter
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center
			};

			// The RadioButton's Padding is applied as the content's margin.
			contentPresenter.SetBinding(View.MarginProperty,
				new Binding("Padding", source: RelativeBindingSource.TemplatedParent));
			contentPresenter.SetBinding(VisualElement.BackgroundColorProperty,
				new Binding(VisualElement.BackgroundColorProperty.PropertyName, source: RelativeBindingSource.TemplatedParent));
			innerGrid.Children.Add(button);
			innerGrid.Children.Add(checkedIndicator);
			// Ring and dot share column 0 and overlap; the label goes in column 1, which fills the
			// rest.
			innerGrid.Children.Add(contentPresenter, 1, 0);
			mainView.Content = innerGrid;

			// The name scope lets the visual state setters below find elements by TargetName.
			Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(mainView, nameScope);
			nameScope.RegisterName("Root", mainView);
			nameScope.RegisterName("Button", button);
			nameScope.RegisterName("CheckedIndicator", checkedIndicator);
			nameScope.RegisterName("ContentPresenter", contentPresenter);

			var visualStateGroupList = new VisualStateGroupList();

			var commonStateGroup = new VisualStateGroup { Name = "Common" };
			commonStateGroup.States.Add(new VisualState { Name = "Normal" });
			commonStateGroup.States.Add(new VisualState { Name = "Disabled" });
			visualStateGroupList.Add(commonStateGroup);

			var checkedStateGroup = new VisualStateGroup { Name = "CheckedStates" };
			var checkedState = new VisualState { Name = "Checked" };
			// Checked shows the dot; the stroke is white in both states, so only the dot changes.
			checkedState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, TargetName = "CheckedIndicator", Value = 1 });
			checkedState.Setters.Add(new Setter { Property = Xamarin.Forms.Shapes.Shape.StrokeProperty, TargetName = "Button", Value = new SolidColorBrush(Color.White) });
			checkedStateGroup.States.Add(checkedState);

			var uncheckedState = new VisualState { Name = "Unchecked" };
			uncheckedState.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, TargetName = "CheckedIndicator", Value = 0 });
			uncheckedState.Setters.Add(new Setter { Property = Xamarin.Forms.Shapes.Shape.StrokeProperty, TargetName = "Button", Value = new SolidColorBrush(Color.White) });
			checkedStateGroup.States.Add(uncheckedState);

			visualStateGroupList.Add(checkedStateGroup);

			VisualStateManager.SetVisualStateGroups(mainView, visualStateGroupList);

			return mainView;
		}
	}
}
