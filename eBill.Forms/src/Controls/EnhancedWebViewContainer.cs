/*
 * Hosts one EnhancedWebView together with a busy indicator and an error panel, and shows one of
 * them according to State. State becomes Loading when a web view is assigned or a reload is
 * requested. It becomes Loaded after a successful navigation and Errored otherwise, in which case
 * ErrorMessage is filled if it is blank. Each State change queues InvalidateLayout, so
 * LayoutChildren positions and hides the three children again.
 */
using System;
using System.Collections.Generic;
using Syncfusion.SfBusyIndicator.XForms;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
	/// <summary>
	/// Content written inside the element in XAML is assigned to the WebView property.
	/// </summary>
	[ContentProperty(nameof(WebView))]
	public class EnhancedWebViewContainer : Layout<View>
	{
		private StackLayout ErrorLayout { get; }
		private SfBusyIndicator Loader { get; }

		public static readonly BindableProperty ErrorMessageProperty =
			BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(EnhancedWebViewContainer));

		public string ErrorMessage
		{
			get => (string)GetValue(ErrorMessageProperty);
			set => SetValue(ErrorMessageProperty, value);
		}

		public static readonly BindableProperty WebViewProperty =
			BindableProperty.Create(nameof(WebView), typeof(EnhancedWebView), typeof(EnhancedWebViewContainer),
				propertyChanged: (bindable, value, newValue) => ((EnhancedWebViewContainer)bindable)
					?.OnWebViewChanged((EnhancedWebView)value, (EnhancedWebView)newValue));

		public EnhancedWebView WebView
		{
			get => (EnhancedWebView)GetValue(WebViewProperty);
			set => SetValue(WebViewProperty, value);
		}

		public static readonly BindableProperty StateProperty =
			BindableProperty.Create(nameof(State), typeof(WebViewState), typeof(EnhancedWebViewContainer), WebViewState.Loaded, propertyChanged:
			(bindable, value, newValue) =>
				Device.BeginInvokeOnMainThread(() => ((EnhancedWebViewContainer)bindable)?.InvalidateLayout()));

		public WebViewState State
		{
			get => (WebViewState)GetValue(StateProperty);
			set => SetValue(StateProperty, value);
		}

		public EnhancedWebViewContainer()
		{
			Loader = new SfBusyIndicator()
			{
				Title = "Loading page...",
			};
			Children.Add(Loader);
			ErrorLayout = new StackLayout()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			Children.Add(ErrorLayout);
			Label errorLabel = new Label();
			// The label shows this container's ErrorMessage and updates when it changes.
			errorLabel.SetBinding(Label.TextProperty, new Binding(ErrorMessageProperty.PropertyName, source: this));
			ErrorLayout.Children.Add(errorLabel);
			// WebView.Reload raises ReloadRequested, which OnReloadRequested turns into a Loading
			// state with a cleared message.
			ErrorLayout.Children.Add(
				new Button
				{
					Text = "Reload",
					Command = new Command(() => WebView.Reload())
				}
			);
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			switch (State)
			{
				case WebViewState.Loaded:
					// In the Loaded state the web view fills the bounds, and the other two
					// children get zero size and are hidden.
					LayoutChildIntoBoundingRegion(WebView, new Rectangle(x, y, width, height));
					LayoutChildIntoBoundingRegion(Loader, new Rectangle(0, 0, 0, 0));
					Loader.IsVisible = false;
					LayoutChildIntoBoundingRegion(ErrorLayout, new Rectangle(0, 0, 0, 0));
					ErrorLayout.IsVisible = false;
					break;
				case WebViewState.Loading:
					// The web view keeps its full size but is moved one width to the left,
					// off-screen. For example, with x=0 and width=400 it spans -400 to 0 while the
					// loader covers 0 to 400.
					LayoutChildIntoBoundingRegion(WebView, new Rectangle(x - width, y, width, height));
					LayoutChildIntoBoundingRegion(Loader, new Rectangle(x, y, width, height));
					Loader.IsVisible = true;
					LayoutChildIntoBoundingRegion(ErrorLayout, new Rectangle(0, 0, 0, 0));
					ErrorLayout.IsVisible = false;
					break;
				case WebViewState.Errored:
					LayoutChildIntoBoundingRegion(WebView, new Rectangle(0, 0, 0, 0));
					LayoutChildIntoBoundingRegion(Loader, new Rectangle(0, 0, 0, 0));
					Loader.IsVisible = false;
					// The error panel is inset 5 on each side. For example, bounds of 400x800 give
					// a 390x790 panel at (x+5, y+5).
					LayoutChildIntoBoundingRegion(ErrorLayout, new Rectangle(x + 5, y + 5, width - 10, height - 10));
					ErrorLayout.IsVisible = true;
					break;
			}
		}

		private void OnWebViewChanged(EnhancedWebView oldValue, EnhancedWebView newValue)
		{
			if (oldValue != null)
			{
				Children.Remove(oldValue);
				oldValue.Navigated -= OnWebViewNavigated;
				oldValue.ReloadRequested -= OnReloadRequested;
			}
			if (newValue != null)
			{
				// Index 0 puts the web view before the loader and the error panel, which are added
				// in the constructor.
				Children.Insert(0, newValue);
				newValue.Navigated += OnWebViewNavigated;
				newValue.ReloadRequested += OnReloadRequested;
				// Every newly assigned web view starts in Loading until its first Navigated event.
				State = WebViewState.Loading;
			}
		}

		private void OnReloadRequested(object sender, EventArgs e)
		{
			ErrorMessage = string.Empty;
			State = WebViewState.Loading;
		}

		private void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
		{
			if (e.Result == WebNavigationResult.Success)
			{
				State = WebViewState.Loaded;
				return;
			}

			State = WebViewState.Errored;

			// A message that is already set is kept. OnReloadRequested clears it, so each failure
			// after a reload gets a message for its own result, such as a Timeout giving the
			// timed-out text.
			if (string.IsNullOrWhiteSpace(ErrorMessage))
			{
				switch (e.Result)
				{
					case WebNavigationResult.Cancel:
						ErrorMessage = "Navigation was canceled. Please try again.";
						break;
					case WebNavigationResult.Timeout:
						ErrorMessage = "Navigation timed out. Please try again.";
						break;
					case WebNavigationResult.Failure:
						ErrorMessage = "Navigation failed. Please try again.";
						break;
					default:
						ErrorMessage = string.Empty;
						break;
				}
			}
		}

	}
}
