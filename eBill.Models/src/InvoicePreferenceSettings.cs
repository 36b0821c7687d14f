using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Which invoice delivery choices are offered, each with the text to show for it. The text only
/// matters when its matching flag is true.
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class InvoicePreferenceSettings
{
    /// <summary>
    /// Indicates that an option to receive only paper invoices is available.
    /// </summary>
    public bool AllowPaperOnlyInvoicePreference { get; set; }

    /// <summary>
    /// Indicates that an option to receive paper and online invoice copies for delivery is available.
    /// </summary>
    public bool AllowPaperAndWebInvoicePreference { get; set; }

    /// <summary>
    /// Indicates that an option to receive invoice availability notifications only is available.
    /// </summary>
    public bool AllowWebOnlyInvoicePreference { get; set; }

    /// <summary>
    /// Text content about the Paper Only invoice preferences
    /// </summary>
    public string PaperOnlyDisplayText { get; set; }

    /// <summary>
    /// Text content about the Paper and Web invoice preferences
    /// </summary>
    public string PaperAndWebDisplayText { get; set; }

    /// <summary>
    /// Text content about the Web Only invoice preferences
    /// </summary>
    public string WebOnlyDisplayText { get; set; }
}
