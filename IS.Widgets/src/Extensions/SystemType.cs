using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IS.Widgets.Extensions
{
    /// <summary>
    /// Gives Value converted to Type, for example a boxed bool from Type Boolean and Value "True",
    /// where XAML would otherwise pass the text.
    /// </summary>
    public class SystemType : IMarkupExtension
    {
        public Type Type { get; set; }

        public string Value { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return System.Convert.ChangeType(Value, Type, CultureInfo.InvariantCulture);
        }
    }
}
