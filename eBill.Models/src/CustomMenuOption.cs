using System;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// Object that represents a menu option with a displayname, icon, link and index
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class CustomMenuOption
{
    /// <summary>
    /// The name displayed in the UI
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// The font awesome icon to be displayed as an image
    /// Font-Awesome CSS Class
    /// </summary>
    public string Icon { get; set; }

    /// <summary>
    /// The icon captured as a font value
    /// Ex: "FontAwesome"
    /// </summary>
    public string IconFont { get; set; }

    /// <summary>
    /// The font character that represents the font awesome icon
    /// </summary>
    public string IconUnicode { get; set; }

    /// <summary>
    /// The URL link in its full string format
    /// </summary>
    public string Link { get; set; }

    /// <summary>
    /// The index that represents the relative display order for the menu items
    /// </summary>
    public int DisplayIndex { get; set; }
}
