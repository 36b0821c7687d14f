/*
 * A shared command that toggles the CheckBox passed as its parameter; any other parameter type
 * makes the cast throw.
 */
using Xamarin.Forms;

namespace eBill.Forms.Utilities
{
    public static class LabeledCheckbox
    {
        public static Command CheckedCommand { get; } = new Command(
            (view) =>
            {
                var checkbox = (CheckBox)view;
                checkbox.SetValue(CheckBox.IsCheckedProperty, !checkbox.IsChecked);
            }
        );
    }
}
