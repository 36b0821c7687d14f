using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IS.Widgets.Converters
{
    /// <summary>
    /// A typed value converter that can also be written as a XAML markup extension, returning
    /// itself as the converter instance. A null value skips Convert and gives default(TOut)
    /// unless the converter sets AllowNulls.
    /// </summary>
    public abstract class ConverterBase<TIn, TOut> : IValueConverter, IMarkupExtension<IValueConverter>, IMarkupExtension
    {
        protected virtual bool AllowNulls => false;

        protected abstract TOut Convert(TIn value);

        /// <summary>
        /// One-way unless a converter overrides this; a TwoWay binding otherwise throws here.
        /// </summary>
        protected virtual TIn ConvertBack(TOut value)
        {
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return AllowNulls ? Convert(default(TIn)) : default(TOut);
            }
            return Convert((TIn)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return AllowNulls ? ConvertBack(default(TOut)) : default(TIn);
            }
            return ConvertBack((TOut)value);
        }

        IValueConverter IMarkupExtension<IValueConverter>.ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Routes the untyped interface through the typed one so both return the same instance.
            return ((IMarkupExtension<IValueConverter>)this).ProvideValue(serviceProvider);
        }
    }

    /// <summary>
    /// The same pattern with the binding's ConverterParameter passed on typed; a parameter of
    /// another type arrives as default(TParam).
    /// </summary>
    public abstract class ConverterBase<TIn, TParam, TOut> : IValueConverter, IMarkupExtension<IValueConverter>, IMarkupExtension
    {
        protected abstract TOut Convert(TIn value, TParam parameter);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value is TIn input ? input : default(TIn),
                           parameter is TParam typedParameter ? typedParameter : default(TParam));
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        IValueConverter IMarkupExtension<IValueConverter>.ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return ((IMarkupExtension<IValueConverter>)this).ProvideValue(serviceProvider);
        }
    }
}
