using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

/// <summary>
/// The results of a call to CompanyInfo
/// </summary>
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class CompanyInfo
{
    /// <summary>
    /// The full URL that the REST API is located at for the company
    /// </summary>
    public string ApiUrl { get; set; }

    /// <summary>
    /// The name of the company
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The URL for the logo to the displayed on a light-colored theme.
    /// </summary>
    public string LightThemeLogoUrl { get; set; }

    /// <summary>
    /// The URL for the logo to the displayed on a dark-colored theme.
    /// </summary>
    public string DarkThemeLogoUrl { get; set; }

    /// <summary>
    /// Sets every property at once; no value is checked, so nulls pass through.
    /// </summary>
    public CompanyInfo(string apiUrl, string name, string lightThemeLogoUrl, string darkThemeLogoUrl)
    {
        ApiUrl = apiUrl;
        Name = name;
        LightThemeLogoUrl = lightThemeLogoUrl;
        DarkThemeLogoUrl = darkThemeLogoUrl;
    }
}
