/*
 * Shows an image given as a data URL in a popup and, once it loads, sizes the image view to the
 * picture's original width and height.
 */
using eBill.Forms.BasePages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.AccountRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoiceSamplePopup : PopupPageBase
    {
        public InvoiceSamplePopup(string url)
        {
            InitializeComponent();

            SampleImage.Source = new FFImageLoading.Forms.DataUrlImageSource(url);
            SampleImage.SuccessCommand = new Command<FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs>(args =>
            {
                // Layout properties are set on the UI thread, so the resize is posted to the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SampleImage.WidthRequest = args.ImageInformation.OriginalWidth;
                    SampleImage.HeightRequest = args.ImageInformation.OriginalHeight;
                });
            });
        }
    }
}
