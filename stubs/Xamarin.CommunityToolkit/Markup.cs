// Stand-in for Xamarin.CommunityToolkit.Markup's Bind (package Xamarin.CommunityToolkit.Markup,
// kept in this assembly): binds a property to a path of the binding context and returns the
// object, for fluent building.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Markup
{
    public static class BindableObjectExtensions
    {
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path)
            where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, path);
            return bindable;
        }
    }
}
