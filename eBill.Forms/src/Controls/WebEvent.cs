/*
 * Holds one callback's settings as bindable data: a string Method, an ICommand and a Type, each a
 * one-way bindable property that defaults to null. It also has a .NET event that code in the same
 * assembly raises through FireEvent with JavascriptCallbackArgs.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public class WebEvent : BindableObject
    {
        public static readonly BindableProperty MethodProperty = BindableProperty.Create(nameof(Method), typeof(string), typeof(WebEvent), null, BindingMode.OneWay);
        public string Method
        {
            get => (string)GetValue(MethodProperty);
            set => SetValue(MethodProperty, value);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(WebEvent), null, BindingMode.OneWay);
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty DataTypeProperty = BindableProperty.Create(nameof(DataType), typeof(Type), typeof(WebEvent), null, BindingMode.OneWay);
        public Type DataType
        {
            get => (Type)GetValue(DataTypeProperty);
            set => SetValue(DataTypeProperty, value);
        }

        public event EventHandler<JavascriptCallbackArgs> Event;

        /// <summary>
        /// Does nothing when no handler is attached; the null-conditional invoke reads Event once,
        /// so a handler removed at the same moment cannot cause a null dereference.
        /// </summary>
        internal void FireEvent(JavascriptCallbackArgs args) => Event?.Invoke(this, args);
    }
}
