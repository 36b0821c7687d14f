/*
 * Keeps an Entry's text a decimal number in the current culture. After attach and after each edit
 * it rebuilds the text from digits, one decimal separator and an optional leading negative sign.
 * It writes the text back only when it differs, so the TextChanged event raised by that write ends
 * the loop.
 */
using System.Globalization;
using Xamarin.Forms;

namespace eBill.Forms.Behaviors;

public class DoubleInputBehavior : Behavior<View>
{
    /// <summary>
    /// When false, a leading negative sign is dropped.
    /// </summary>
    public bool AllowNegatives { get; set; } = true;

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged += OnTextChanged;
            // Cleans text already present at attach time.
            OnTextChanged(entry, new TextChangedEventArgs(string.Empty, entry.Text));
        }
    }

    protected override void OnDetachingFrom(View bindable)
    {
        base.OnDetachingFrom(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
        }
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        var str = string.Empty;
        var value = e.NewTextValue;
        if (value is null) return;
        var separatorFound = false;

        for (var i = 0; i < value.Length; i++)
        {
            var c = value[i];
            var isCurrentSeparator = c.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var isDigit = char.IsDigit(c);
            var doubleSeparatorFound = isCurrentSeparator && separatorFound;
            var wrongSeparatorPosition = isCurrentSeparator && i == 0;
            var wrongNegativeNumber = i == 0 &&
                                      c.ToString() == CultureInfo.CurrentCulture.NumberFormat.NegativeSign;

            if (doubleSeparatorFound || (isDigit || isCurrentSeparator || (wrongNegativeNumber && AllowNegatives)) == false)
            {
                continue;
            }

            // A separator typed first gets a 0 before it. With '.' as separator, ".5.3" becomes
            // "0.53" because the second separator is skipped.
            if (wrongSeparatorPosition)
            {
                str += 0.ToString();
            }

            separatorFound |= isCurrentSeparator;
            str += c.ToString();
        }
        
        if (e.NewTextValue != str)
        {
            ((Entry)sender).Text = str;
        }
    }
}
