/*
 * Attached Context property that links a reactive property's validation errors to an
 * SfTextInputLayout. Once set, it subscribes to the property's error changes, joins the messages
 * into one string, and writes that string to ErrorText and HasError. The subscription is added to
 * the Disposables of the view model in the element's BindingContext, so it is disposed together
 * with them.
 */
namespace eBill.Forms.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::Syncfusion.XForms.TextInputLayout;
    using global::Xamarin.Forms;
    using Reactive.Bindings;
    using Reactive.Bindings.Extensions;

    public static class ErrorHandling
    {
        public static readonly BindableProperty ContextProperty = BindableProperty.CreateAttached("Context", typeof(IReactiveProperty), typeof(ErrorHandling), null, BindingMode.OneWay, null, (bindable, _, newValue) => OnAttachAttempted(bindable, (IReactiveProperty)newValue));

        private static void OnAttachAttempted(BindableObject bindable, IReactiveProperty newValue)
        {
            if (newValue == null)
            {
                return;
            }

            var vm = ((IS.Redux.Navigation.IReduxVM)bindable.BindingContext);

            // No subscription is made if the view model's disposables are already disposed.
            if (vm.Disposables.IsDisposed == false)
            {
                newValue.ObserveErrorChanged.Subscribe(i =>
                {
                    // Errors are joined with spaces and trimmed, so ["Required", "Too short"]
                    // gives "Required Too short". A null error list gives an empty string and sets
                    // HasError to false.
                    var str = (i?.Cast<string>() ?? new List<string>())
                        .Aggregate("", (current, error) => current + " " + error)
                        .Trim();

                    if (bindable is SfTextInputLayout textInput)
                    {
                        textInput.ErrorText = str;
                        textInput.HasError = string.IsNullOrWhiteSpace(str) == false;
                    }
                }).AddTo(vm.Disposables);
            }
        }

        public static IReactiveProperty GetContext(BindableObject bindable)
        {
            return (IReactiveProperty)bindable.GetValue(ContextProperty);
        }

        public static void SetContext(BindableObject bindable, IReactiveProperty val)
        {
            bindable.SetValue(ContextProperty, val);
        }
    }
}
