/*
 * Page that renders a library's license file as HTML in a web view. Its title is the library name
 * when the license type is "Custom File", and the license type otherwise.
 */
using Xamarin.Forms;

namespace IS.Licensing
{
    public class DisplayLicensePage : ContentPage
    {
        public DisplayLicensePage(LibraryWrapper license)
        {
            Title = license.LicenseType == "Custom File" ? license.Name : license.LicenseType;
            Content = new WebView
            {
                Source = new HtmlWebViewSource
                {
                    Html = license.GetLicenseFile()
                }
            };
        }
    }
}
