/*
 * Lists the site's named color themes; each theme pairs its base colors with contrast colors and
 * carries a company logo URL.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("Design", "CA1056:URI properties should not be strings")]
public class StyleGuide
{
    /// <summary>
    /// Has no default value, so it stays null unless supplied.
    /// </summary>
    public List<Theme> Themes { get; set; }

    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class Theme
    {
        public string ThemeName { get; set; }

        /// <summary>
        /// Each ...Color is followed by a matching ...ContrastColor; all are plain strings, and no
        /// color format is checked here.
        /// </summary>
        public string BackgroundColor { get; set; }

        public string BackgroundContrastColor { get; set; }

        public string PrimaryColor { get; set; }

        public string PrimaryContrastColor { get; set; }

        public string SecondaryColor { get; set; }

        public string SecondaryContrastColor { get; set; }

        public string SuccessColor { get; set; }

        public string SuccessContrastColor { get; set; }

        public string InfoColor { get; set; }

        public string InfoContrastColor { get; set; }

        public string WarningColor { get; set; }

        public string WarningContrastColor { get; set; }

        public string DangerColor { get; set; }

        public string DangerContrastColor { get; set; }

        /// <summary>
        /// This logo URL is set per theme, unlike the light and dark logo URLs in CompanyInfo.
        /// </summary>
        public string CompanyLogoUrl { get; set; }
    }
}
