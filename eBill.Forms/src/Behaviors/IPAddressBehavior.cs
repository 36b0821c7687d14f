/*
 * Shapes an Entry's text into a dotted IPv4-style string. Each dot-separated part keeps only its
 * digits, empty parts are dropped, and at most four remain, joined with dots. The text is replaced
 * only on change, so the re-raised TextChanged makes no further change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace eBill.Forms.Behaviors;

public class IPAddressBehavior : Behavior<Entry>
{
    protected override void OnAttachedTo(BindableObject bindable)
    {
        base.OnAttachedTo(bindable);
        if (bindable is Entry entry)
        {
            // Removing the handler first keeps a second attach from subscribing it twice.
            entry.TextChanged -= MakeIntoIP;
            entry.TextChanged += MakeIntoIP;
            MakeIntoIP(entry, new TextChangedEventArgs(string.Empty, entry.Text));
        }
    }

    protected override void OnDetachingFrom(BindableObject bindable)
    {
        base.OnDetachingFrom(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged -= MakeIntoIP;
        }
    }

    private void MakeIntoIP(object sender, TextChangedEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.NewTextValue))
        {
            var inputString = e.NewTextValue;
            var buildString = string.Empty;

            var parts = inputString.Split('.');

            var numberPartsList = new List<string>();
            foreach (var part in parts)
            {
                var numberPart = new string(part.Where(char.IsDigit).ToArray());
                if (!string.IsNullOrEmpty(numberPart))
                    numberPartsList.Add(numberPart);
            }
            // Example: "192.168..1a.x" gives the parts 192, 168 and 1, so the text becomes
            // "192.168.1".
            numberPartsList = numberPartsList.Take(4).ToList();
            buildString = string.Join('.', numberPartsList);

            // A trailing dot survives while fewer than four parts exist, so "10.0." keeps the dot
            // just typed.
            if (e.NewTextValue.EndsWith(".") && numberPartsList.Count < 4 && !buildString.EndsWith("."))
                buildString += ".";

            if (inputString != buildString)
            {
                ((Entry)sender).Text = buildString;
            }
        }
    }
}
