/*
 * Strips an Entry's text down to digits, plus a negative sign that is kept only as the first
 * character and only when AllowNegatives is set. The text is rewritten only when filtering changed
 * it, so the TextChanged this raises makes no further change.
 */
using System.Globalization;
using Xamarin.Forms;

namespace eBill.Forms.Behaviors;

public class IntegerInputBehavior : Behavior<View>
{
    /// <summary>
    /// False by default, so negative signs are removed unless enabled.
    /// </summary>
    public bool AllowNegatives { get; set; }

    protected override void OnAttachedTo(BindableObject bindable)
    {
        base.OnAttachedTo(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged -= MakeTrueNumeric;
            entry.TextChanged += MakeTrueNumeric;
            MakeTrueNumeric(entry, new TextChangedEventArgs(string.Empty, entry.Text));
        }
    }

    protected override void OnDetachingFrom(BindableObject bindable)
    {
        base.OnDetachingFrom(bindable);
        if (bindable is Entry entry)
        {
            entry.TextChanged -= MakeTrueNumeric;
        }
    }

    private void MakeTrueNumeric(object sender, TextChangedEventArgs e)
    {
        // Null or empty text is left as is.
        if (!string.IsNullOrEmpty(e.NewTextValue))
        {
            var inputString = e.NewTextValue;
            var buildString = string.Empty;

            for (var i = 0; i < inputString.Length; i++)
            {
                var c = inputString[i];
                // A sign after the first character is dropped: with negatives allowed, "-12-3a"
                // becomes "-123".
                if (i == 0 && c.ToString() == CultureInfo.CurrentCulture.NumberFormat.NegativeSign && AllowNegatives)
                {
                    buildString += c.ToString();
                }
                else if (char.IsDigit(c))
                {
                    buildString += c.ToString();
                }
            }

            if (inputString != buildString)
            {
                ((Entry)sender).Text = buildString;
            }
        }
    }
}
