using eBill.Forms.BasePages;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Notices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticesPage : BasePage
    {
        /// <summary>
        /// Lists the company's notices; tapping one opens it.
        /// </summary>
        public NoticesPage() => InitializeComponent();
    }
}
