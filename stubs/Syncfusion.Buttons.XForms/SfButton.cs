// Stand-in for Syncfusion's SfButton (package Syncfusion.Xamarin.Buttons): the text, colours,
// font and Clicked event the pages use are those of a Xamarin.Forms button.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfButton : Button
    {
    }
}
