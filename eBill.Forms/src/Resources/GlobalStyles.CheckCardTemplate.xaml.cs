/*
 * Builds the visual tree for a card template: a rounded, theme-coloured frame holding a horizontal
 * row with a checkbox and the templated content. Theme colours and the checkbox converter are
 * looked up by key, first in this dictionary and then in the application's resources.
 */
using Xamarin.Forms;

namespace eBill.Forms.Resources
{
	public partial class GlobalStyles : global::Xamarin.Forms.ResourceDictionary
	{
		private global::System.Object LoadDataTemplate()
		{
			global::Xamarin.Forms.CheckBox __checkbox = new global::Xamarin.Forms.CheckBox();
			global::Xamarin.Forms.ContentPresenter __contentpresenter = new global::Xamarin.Forms.ContentPresenter();
			global::Xamarin.Forms.StackLayout __stacklayout = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.Frame __frame_ = new global::Xamarin.Forms.Frame();

			__frame_.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (5d));
			__frame_.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (10d));
			// SetOnAppTheme applies the first resource under the light theme and the second under
			// the dark theme.
			__frame_.SetOnAppTheme (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, FindStaticResource ("FramedContentColor"), FindStaticResource ("DarkFramedContentColor"));
			__frame_.SetOnAppTheme (global::Xamarin.Forms.Frame.BorderColorProperty, FindStaticResource ("DividerColor"), FindStaticResource ("DarkDividerColor"));
			__frame_.SetValue (global::Xamarin.Forms.Frame.CornerRadiusProperty, 4f);
			__stacklayout.SetBinding (global::Xamarin.Forms.View.HorizontalOptionsProperty, new global::Xamarin.Forms.TemplateBinding ("HorizontalOptions"));
			__stacklayout.SetValue (global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
			__checkbox.SetBinding (global::Xamarin.Forms.CheckBox.IsCheckedProperty, new global::Xamarin.Forms.TemplateBinding ("IsChecked"));
			// The enabled state follows IsChecked through the NegateBool converter; the cast
			// throws if that resource is not an IValueConverter.
			__checkbox.SetBinding (global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.TemplateBinding ("IsChecked", converter: (global::Xamarin.Forms.IValueConverter)FindStaticResource ("NegateBool")));
			__stacklayout.Children.Add (__checkbox);
			// Lets the presented content take the width left over after the checkbox.
			__contentpresenter.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			__stacklayout.Children.Add (__contentpresenter);
			__frame_.SetValue (global::Xamarin.Forms.ContentView.ContentProperty, __stacklayout);
			return __frame_;
		}

		private global::System.Object FindStaticResource(global::System.String key)
		{
			if (TryGetValue (key, out var value))
				return value;
			// Falls back to the application's resources, and yields null when there is no current
			// application.
			return global::Xamarin.Forms.Application.Current?.Resources [key];
		}
	}
}
