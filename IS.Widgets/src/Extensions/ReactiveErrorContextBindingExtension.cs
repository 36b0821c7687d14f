using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IS.Widgets.Extensions
{
    /// <summary>
    /// Binds a validation context's ErrorContext to the reactive property named by Path (the
    /// property itself, not its Value), so the context can follow its errors.
    /// </summary>
    [ContentProperty(nameof(Path))]
    public class ReactiveErrorContextBindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            return new Binding(Path, BindingMode.OneWay);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }

    /// <summary>
    /// The older name of ReactiveErrorContextBindingExtension, still written in some views.
    /// </summary>
    public class RxValidationBindingExtension : ReactiveErrorContextBindingExtension
    {
    }
}
