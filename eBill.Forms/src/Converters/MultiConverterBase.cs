/*
 * Base class for multi-value converters that can also be used directly as XAML markup extensions.
 * The public Convert forwards to the typed abstract Convert and drops the culture. ProvideValue
 * returns the instance itself, so XAML uses the object the parser created as the converter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Converters
{
    public abstract class MultiConverterBase<TOutput> : IMultiValueConverter, IMarkupExtension<IMultiValueConverter>, IMarkupExtension
    {
        protected abstract TOutput Convert(object[] values, object parameter, Type targetType);

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(values, parameter, targetType);
        }

        /// <summary>
        /// Multi bindings using these converters are one-way only; any attempt to convert back
        /// throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        IMultiValueConverter IMarkupExtension<IMultiValueConverter>.ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// The non-generic ProvideValue routes through the explicit generic one, so both return
        /// this.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ((IMarkupExtension<IMultiValueConverter>)this).ProvideValue(serviceProvider);
        }
    }
}
