using Xamarin.Forms;
using eBill.Forms.Controls;
using eBill.Models.Alerts;
using eBill.ViewModels.Alerts;

namespace eBill.Forms.Resources
{
    public partial class GlobalStyles : Xamarin.Forms.ResourceDictionary
    {
        /// <summary>
        /// Alert bubble warning the user that leaving the page discards pending changes.
        /// </summary>
        private DataTemplate UnsavedChangesAlertTemplate => new DataTemplate(() => new AlertBubble
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BindingContext = new AlertWrapper(new AlertMessage
            {
                MessageStringHTML = "Changes have been made to the items on this page. Leaving will discard those changes.",
                Severity = MessageSeverity.Warning,
                Type = MessageType.Inline,
            }),
        });

        /// <summary>
        /// Small label showing its binding context as text in the danger colour.
        /// </summary>
        private DataTemplate DangerLabelTemplate => new DataTemplate(() =>
        {
            var label = new Label();
            // The font size is read from this dictionary once per label, so later changes to
            // SmallFontSize are not picked up, and the cast throws if the entry is missing or is
            // not a double.
            label.FontSize = (double)this["SmallFontSize"];
            // A Binding with no path shows the binding context itself as the text.
            label.SetBinding(Label.TextProperty, new Binding());
            // A dynamic resource keeps the colour following later changes to DangerColor.
            label.SetDynamicResource(Label.TextColorProperty, "DangerColor");
            return label;
        });
    }
}
