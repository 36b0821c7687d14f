/*
 * Passes an Entry's text through FormattingAndValidation.FormatMACAddress after attach and after
 * each edit. It appends a colon when the formatter shortened the input, and writes the result back
 * only if it differs.
 */
using eBill.ViewModels.Utilities;
using System;
using Xamarin.Forms;

namespace eBill.Forms.Behaviors;

public class MACInputBehavior : Behavior<Entry>
{
    protected override void OnAttachedTo(BindableObject bindable)
    {
        base.OnAttachedTo(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged -= MakeIntoHexadecimal;
            entry.TextChanged += MakeIntoHexadecimal;
            MakeIntoHexadecimal(entry, new TextChangedEventArgs(string.Empty, entry.Text));
        }
    }

    protected override void OnDetachingFrom(BindableObject bindable)
    {
        base.OnDetachingFrom(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged -= MakeIntoHexadecimal;
        }
    }

    private void MakeIntoHexadecimal(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.NewTextValue))
        {
            var buildString = FormattingAndValidation.FormatMACAddress(e.NewTextValue);
            var inputString = e.NewTextValue;

            // A colon is added only if the formatted text is shorter than the input, is under 17
            // characters (the length of six two-character groups and five colons), and does not
            // already end in one.
            if(e.NewTextValue.Length > buildString.Length && buildString.Length < 17 && !buildString.EndsWith(":"))
            {
                buildString += ":";
            }

            if (inputString != buildString)
            {
                ((Entry)sender).Text = buildString;
            }
        }
    }
}
