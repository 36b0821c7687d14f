/*
 * Provides an extension that finds the non-public static SendViewInitialized method on
 * Xamarin.Forms.Forms by reflection and invokes it with the element and its native view.
 */
using System.Linq;
using System.Reflection;
using Android.Views;
using Xamarin.Forms;

namespace IS.Widgets.Droid.ViewRenderers
{
    static class ElementExtensions
    {
        public static void SendViewInitialized(this VisualElement element, Android.Views.View nativeView)
        {
            var methodInfo = typeof(Xamarin.Forms.Forms).GetMethods(BindingFlags.NonPublic | BindingFlags.Static).FirstOrDefault(x => x.Name == "SendViewInitialized");
            methodInfo.Invoke(null, new object[] { element, nativeView });
        }
    }
}
