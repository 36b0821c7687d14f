/*
 * A BasePage whose XAML layout is compiled at build time and loaded by the constructor.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.PaymentHistory;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.PaymentHistory
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PaymentHistoryPage : BasePage
  {
    public PaymentHistoryPage ()
    {
      // Builds the controls declared in the XAML; named elements stay null until this runs.
      InitializeComponent ();
    }
  }
}
