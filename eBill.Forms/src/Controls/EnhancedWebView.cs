/*
 * Extends the Xamarin.Forms WebView so that JavaScript calls reported through
 * IJSWebView.OnJavascriptInvoked reach bindable WebEvent entries. An entry is matched by method
 * name, and its JSON parameters are converted to the entry's DataType. Its Command then runs if
 * allowed, and its event fires, before the general JavascriptCallback event and the virtual hook.
 * Each entry takes the view's BindingContext whenever the collection or the context changes. A
 * failed or canceled navigation shows an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
	public class EnhancedWebView : WebView, IJSWebView
	{
		public static readonly BindableProperty CustomHeadersProperty =
			BindableProperty.Create(nameof(CustomHeaders), typeof(Dictionary<string, string>), typeof(EnhancedWebView));

		public Dictionary<string, string> CustomHeaders
		{
			get => (Dictionary<string, string>)GetValue(CustomHeadersProperty);
			set => SetValue(CustomHeadersProperty, value);
		}

		/// <summary>
		/// An ObservableCollection, so that adding or removing entries raises the CollectionChanged
		/// event that the constructor subscribes to.
		/// </summary>
		public IList<WebEvent> JavascriptMethods { get; } = new ObservableCollection<WebEvent>();
		public Action RefreshPageAction;

		public event EventHandler<JavascriptCallbackArgs> JavascriptCallback;

		public EnhancedWebView()
		{
			(JavascriptMethods as INotifyCollectionChanged).CollectionChanged += OnJavascriptMethodsChanged;
			Navigated += OnNavigated;
		}

		~EnhancedWebView()
		{
			(JavascriptMethods as INotifyCollectionChanged).CollectionChanged -= OnJavascriptMethodsChanged;
		}

		private void OnNavigated(object sender, WebNavigatedEventArgs e)
		{
			// A Timeout result is not listed here, so a timeout shows no alert.
			if (e.Result == WebNavigationResult.Failure ||
			    e.Result == WebNavigationResult.Cancel)
			{
				Application.Current.MainPage.DisplayAlert(
					"Load Failed",
					"Web page failed to load. Please try again.",
					"OK");
			}
		}

		private void OnJavascriptMethodsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (WebEvent webEvent in e.OldItems)
				{
					// Removed entries lose their context so they stop following this view's
					// BindingContext.
					webEvent.BindingContext = null;
				}
			}

			// Re-applies the context to every current entry, not just the added ones.
			foreach (WebEvent webEvent in JavascriptMethods)
			{
				BindableObject.SetInheritedBindingContext(webEvent, BindingContext);
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (WebEvent webEvent in JavascriptMethods)
			{
				BindableObject.SetInheritedBindingContext(webEvent, BindingContext);
			}
		}

		void IJSWebView.OnJavascriptInvoked(JavascriptCallbackArgs callback)
		{
			// Only the first entry with a matching Method is used; with no match, only
			// JavascriptCallback and OnJavascriptCallback run.
			WebEvent webEvent = JavascriptMethods.FirstOrDefault(c => c.Method == callback.Method);
			if (webEvent != null)
			{
				WebEvent firstOrDefault = JavascriptMethods.First(c => c.Method == callback.Method);
				object parameter = callback.Parameters.ToObject(firstOrDefault.DataType);
				if (firstOrDefault.Command.CanExecute(parameter))
				{
					firstOrDefault.Command.Execute(parameter);
				}
				// FireEvent runs even when CanExecute returned false.
				firstOrDefault.FireEvent(callback);
			}
			JavascriptCallback?.Invoke(this, callback);
			OnJavascriptCallback(callback);
		}

		protected virtual void OnJavascriptCallback(JavascriptCallbackArgs callback) { }

		public virtual void RefreshPage()
		{
			// Does nothing when no RefreshPageAction has been assigned.
			RefreshPageAction?.Invoke();
		}

	}

	public class JavascriptCallbackArgs : EventArgs
	{
		/// <summary>
		/// Lets Newtonsoft.Json fill the get-only properties by matching constructor parameter
		/// names to JSON keys.
		/// </summary>
		[Newtonsoft.Json.JsonConstructor]
		public JavascriptCallbackArgs(string method, JToken parameters)
		{
			Method = method;
			Parameters = parameters;
		}

		public string Method { get; }
		public JToken Parameters { get; }
	}
}
