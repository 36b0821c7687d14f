/*
 * Exposes one shared static command that inverts the boolean value of the ReactiveProperty passed
 * as its parameter.
 */
using System.Windows.Input;
using Reactive.Bindings;
using Xamarin.Forms;

namespace eBill.Forms.Utilities
{
    public static class Toggler
    {
        public static ICommand Command = new Command<ReactiveProperty<bool>>(prop =>
        {
            prop.Value = !prop.Value;
        });
    }
}
